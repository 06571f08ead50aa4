/*
 * Keeps a fixed list of two promotion wrappers around third-party services and derives two
 * bindable flags from their Install values. The constructor subscribes to each wrapper's
 * PropertyChanged, and every "Install" change recomputes both flags. UpdatePromotionStatus acts
 * only in the NCS region: in the default language it asks each service whether to promote,
 * otherwise it clears Install on all of them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Fenberia.Data;
using GalaSoft.MvvmLight;
using ThirdPartyService;

namespace ElneRex.Sevice
{
    public class ThirdPartyServicePromoter : ObservableObject
    {
        private readonly ObservableCollection<PromotionService<IThirdPartyService>> _services = new ObservableCollection<PromotionService<IThirdPartyService>>
        {
            new PromotionService<IThirdPartyService>(new BuffToon()),
            new PromotionService<IThirdPartyService>(new NCComix())

        };
        private bool _showThirdPartyServicePromotion;
        private bool _isPromotingAllThirdPartyService;

        public ThirdPartyServicePromoter()
        {
            // Only the wrappers present at construction are subscribed, so items added to Services
            // later do not update the flags.
            _services.ToList().ForEach(d => d.PropertyChanged += D_PropertyChanged);
        }

        public ObservableCollection<PromotionService<IThirdPartyService>> Services => _services;

        public bool ShowThirdPartyServicePromotion
        {
            get => _showThirdPartyServicePromotion;
            set => Set(() => ShowThirdPartyServicePromotion, ref _showThirdPartyServicePromotion, value);
        }

        public bool IsPromotingAllThirdPartyService
        {
            get => _isPromotingAllThirdPartyService;
            set => Set(() => IsPromotingAllThirdPartyService, ref _isPromotingAllThirdPartyService, value);
        }

        private void D_PropertyChanged(object d, PropertyChangedEventArgs e)
        {
            if (!(d is PromotionService<IThirdPartyService>))
            {
                return;
            }

            // Example: Install values [true, false] give ShowThirdPartyServicePromotion true and
            // IsPromotingAllThirdPartyService false.
            if (e.PropertyName is "Install")
            {
                ShowThirdPartyServicePromotion = Services.Any(s => s.Install);
                IsPromotingAllThirdPartyService = Services.All(s => s.Install);
            }
        }

        public void UpdatePromotionStatus(Game game)
        {
            if (LauncherService.Instance.ServiceRegion != ServiceRegions.NCS)
            {
                return;
            }

            // Promoted only while the game runs in its default language.
            if (game.SelectedLanguage == game.DefaultAppLanguage)
            {
                ShowThirdPartyPromotionAsync();
            }
            else
            {
                ResetPromoteServices();
            }
        }

        /// <summary>
        /// Being async void, this returns to UpdatePromotionStatus before the checks finish, and
        /// each NeedPromotionAsync is awaited in turn, so services are checked one after another.
        /// </summary>
        private async void ShowThirdPartyPromotionAsync()
        {
            foreach (PromotionService<IThirdPartyService> service in Services)
            {
                if (await service.NeedPromotionAsync())
                {
                    service.IsPromoting = true;
                }
                else
                {
                    // An installed service keeps its current IsPromoting when no promotion is
                    // needed.
                    if (!service.Install)
                    {
                        service.IsPromoting = false;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves IsPromoting untouched and only clears Install on every service.
        /// </summary>
        private void ResetPromoteServices()
        {
            foreach (PromotionService<IThirdPartyService> service in Services)
            {
                service.Install = false;
            }
        }
    }
}
