// Plain stand-in for the AdMob adapter: no banners, no loading ads, a video ad is never available.
using UnityEngine;

public class AdMobMyAndroidAdapter
{
	static readonly AdMobMyAndroidAdapter instance = new AdMobMyAndroidAdapter();
	public static AdMobMyAndroidAdapter Instance() { return instance; }

	public float timeOutInSeconds = 0;
	public void destroyBanner() { }
	public void DisplayLoadingAd(GUIText text) { }
	public bool IsVideoAvailable() { return false; }
	public void CheckVideoAvailable() { }
	public void PlayVideoAd() { }
}
