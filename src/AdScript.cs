using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		showBannerAd ();
	}


	/// <summary>
	/// Builds one top smart banner per Start call and keeps the BannerView only in a local.
	/// </summary>
	void showBannerAd() {
		string adId = "YOUR_AD_UNIT_ID";
		AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
		BannerView bv = new BannerView (adId, AdSize.SmartBanner, AdPosition.Top);
		bv.LoadAd (request);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
