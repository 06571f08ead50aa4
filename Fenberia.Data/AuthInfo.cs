using System.Collections.Generic;
using Fenberia.Data.Enums;

namespace Fenberia.Data
{
    /// <summary>One secondary-authentication service and the links its dashboard opens.</summary>
    public class AuthInfo
    {
        public int Type { get; set; }

        public SecondaryAuthType AuthType { get; set; }

        public string WindowTitle { get; set; }

        public IList<UriInfo> UriInfoList { get; set; } = new List<UriInfo>();

        public UriInfo ConnectingUri { get; set; }

        public UriInfo DisconnectUri { get; set; }

        public UriInfo DeviceAuthGuideUri { get; set; }

        public UriInfo DeviceManagementUri { get; set; }

        public UriInfo DeviceRegistrationUri { get; set; }

        public UriInfo BackupAuthUri { get; set; }

        public UriInfo BackupAuthHelpUri { get; set; }

        public UriInfo GetBackupAuthUrlInfo() => BackupAuthUri;

        public UriInfo GetBackupAuthHelpUrlInfo() => BackupAuthHelpUri;
    }
}
