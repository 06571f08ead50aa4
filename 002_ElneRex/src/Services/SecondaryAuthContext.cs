namespace ElneRex.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using JetBrains.Annotations;
    using Fenberia.Data.Enums;

    #endregion

    public class SecondaryAuthContext
    {
        private readonly string _sessionId;

        private SecondaryAuthType _currentAuth;

        private readonly List<SecondaryAuthType> _authTypes;

        public SecondaryAuthContext([NotNull] string sessionId, [NotNull] List<SecondaryAuthType> authTypes)
        {
            // Both arguments are required. The first listed type becomes the starting step, so an
            // empty list throws from the indexer.
            _sessionId = sessionId ?? throw new ArgumentNullException(nameof(sessionId));
            _authTypes = authTypes ?? throw new ArgumentNullException(nameof(authTypes));
            this.SetCurrentAuth(_authTypes[0]);
        }

        /// <summary>
        /// Gets session id for secondary authentication service.
        /// </summary>
        public string SessionId => _sessionId;

        /// <summary>
        /// Platform user the session belongs to; a device approval is sent for this user.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// True when the user signed in with a saved password.
        /// </summary>
        public bool IsPasswordSave { get; set; }

        public SecondaryAuthType CurrentAuth
        {
            get => _currentAuth;
            private set => _currentAuth = value;
        }

        public void SetCurrentAuth(SecondaryAuthType secondaryAuthType)
        {
            this.CurrentAuth = secondaryAuthType;
        }

        /// <summary>
        /// True while another step follows the current one in the list. If the current type is not
        /// in the list, FindIndex gives -1, so this is true for any non-empty list.
        /// </summary>
        public bool HasNextAuth => _authTypes.FindIndex(d => d == this.CurrentAuth) + 1 < _authTypes.Count;
    }
}
