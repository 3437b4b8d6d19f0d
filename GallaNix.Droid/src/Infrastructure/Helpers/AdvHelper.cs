using Android.Gms.Ads;

namespace GallaNix.Droid.Infrastructure.Helpers
{
    public static class AdvHelper
    {
        /// <summary>
        /// A plain ad request, as banners and rewarded ads load with.
        /// </summary>
        public static AdRequest GetRequest()
        {
            return new AdRequest.Builder().Build();
        }
    }
}
