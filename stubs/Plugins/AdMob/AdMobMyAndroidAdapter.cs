// Plain stand-in for the AdMob adapter: no banners, a loading ad is only logged, a video ad is a blank one that ends at once and is reported watched.
using UnityEngine;

public class AdMobMyAndroidAdapter
{
	static readonly AdMobMyAndroidAdapter instance = new AdMobMyAndroidAdapter();
	public static AdMobMyAndroidAdapter Instance() { return instance; }

	public float timeOutInSeconds = 0;
	public void destroyBanner() { }
	public void DisplayLoadingAd(GUIText text) { Debug.Log("AdMob: loading ad"); }
	public bool IsVideoAvailable() { return true; }
	public void CheckVideoAvailable() { }
	public System.Action videoWatched; // the game's side: told when a video ad was watched to its end
	public void PlayVideoAd() { Debug.Log("AdMob: video ad"); if (videoWatched != null) videoWatched(); }
}
