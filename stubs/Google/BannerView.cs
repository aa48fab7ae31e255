// Stand-in for the Google Mobile Ads plugin's banner (BannerView, AdSize, AdRequest): logs the ad
// it would show. AdPosition is the game's own, in src/GoogleMobileAds.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		readonly string m_AdUnitId;
		readonly AdPosition m_Position;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			m_AdUnitId = adUnitId;
			m_Position = position;
		}

		public void LoadAd(AdRequest request)
		{
			UnityEngine.Debug.Log("[ads] banner " + m_AdUnitId + " at " + m_Position);
		}
	}
}
