/*
 * Plain data shapes for server-supplied ad settings: per-platform banner and interstitial strings,
 * plus a list of house ads, each with an image and per-store entries.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Models
{
    public class HouseAds
    {
        public string Image { get; set; }

        public string AndroidStore { get; set; }

        public string AppleStore { get; set; }
    }

    public class ServerConfig
    {
        public string ANDROID_BANNER { get; set; }
        public string ANDROID_INTERSTITIAL { get; set; }

        public string IOS_BANNER { get; set; }
        public string IOS_INTERSTITIAL { get; set; }

        public List<HouseAds> ListHouseAds;
    }

}
