// Stand-in for the Google Mobile Ads Unity plugin: requests and banner views that load and show
// nothing. Each BannerView.LoadAd call is recorded in AdService.Requested for tests to read.
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds
{
    /// <summary>What the game asked the ad service to show, in order of the LoadAd calls.</summary>
    public static class AdService
    {
        public static List<BannerView> Requested = new List<BannerView>();
    }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        readonly string name;
        AdSize(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public class AdRequest
    {
        public IReadOnlyList<string> TestDevices { get; private set; }

        AdRequest(List<string> testDevices) { TestDevices = testDevices; }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(testDevices));
            }
        }
    }

    public class BannerView
    {
        public string AdUnitId { get; private set; }
        public AdSize Size { get; private set; }
        public AdPosition Position { get; private set; }
        /// <summary>The request of the last LoadAd call, null before any.</summary>
        public AdRequest Request { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            Size = adSize;
            Position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Request = request;
            AdService.Requested.Add(this);
        }
    }
}
