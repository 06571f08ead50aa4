/*
 * Picks the profile service for a service region; every region type, including Global and any
 * unlisted one, yields a MyProfileService.
 */
using Fenberia.Data;


namespace ElneRex.Models
{
   public class MyProfileProvider
    {
        public MyProfileProvider()
        {
        }
        public static IMyProfileService Create(ServiceRegion serviceRegion)
        {
            IMyProfileService myProfileService;
            // The region is first mapped to its region type, and a fresh instance is built on each
            // call rather than shared.
            switch (ServiceRegionProvider.GetServiceRegionType(serviceRegion))
            {
                case ServiceRegionType.Global:
                    myProfileService = new MyProfileService();
                    break;
                case ServiceRegionType.Korea:
                case ServiceRegionType.Japan:
                case ServiceRegionType.Taiwan:
                case ServiceRegionType.HongKong:
                default:
                    myProfileService = new MyProfileService();
                    break;
            }
            return myProfileService;
        }
    }
}
