/*
 * Supplies the secondary-authentication status view models and title info. Status items come from
 * the IoC container, and title info comes from the secondary-auth object that the launcher hands
 * over at construction.
 */
using System.Collections.Generic;
using Fenberia.Data;
using JetBrains.Annotations;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using ElneRex.ViewModels.SecondaryAuthentication;

namespace ElneRex.Services
{
    public class SecondaryAuthProvider : ISecondaryAuthProvider
    {
        private readonly ISimpleIoc _container;
        private readonly SecondaryAuthentication _secondaryAuth;

        public SecondaryAuthProvider([NotNull] Launcher launcher, ISimpleIoc container)
        {
            if (launcher == null)
            {
                throw new System.ArgumentNullException(nameof(launcher));
            }

            _container = container;
            _secondaryAuth = launcher.GetSecondaryAuth();
        }

        /// <summary>
        /// The container is queried on each read; the result is not cached.
        /// </summary>
        public IEnumerable<SecondaryAuthServiceStatusViewModelBase> Items =>
            _container.GetAllInstances<SecondaryAuthServiceStatusViewModelBase>();
        
        /// <summary>
        /// Null when the launcher returned no secondary-auth object.
        /// </summary>
        public UriInfo TitleInfo => _secondaryAuth?.GetTitleInfo();
    }
}
