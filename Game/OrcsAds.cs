/*
 * Shows a Spanish or English promo panel, removes the ad banner a second later, and sends both
 * buttons back to the "Menu" panel, the download button also counting the click and opening the
 * purchase page.
 */
using UnityEngine;


public class OrcsAds : MonoBehaviour 
{
	
	public UIPanelManager panel;
	
	public GameObject spanish, english;
	
	public static string purchasesiteandroid = "https://www.kickstarter.com/projects/examplestudio/exampleproject";

	
	public void OnEnable(){
		
		
		this.gameObject.SetActive(true);
		
		if(LanguageScript.Instance.defaultLanguage == "es")
		{
			
			spanish.SetActiveRecursively(true);
			english.SetActiveRecursively(false);
		}
		else
		{
			
			english.SetActiveRecursively(true);
			spanish.SetActiveRecursively(false);
		}
		
		// Invoke finds hideAd by its name string, so renaming that method stops the banner
		// removal.
		this.Invoke("hideAd", 1);
		
	}
	
	public void hideAd()
	{
		
		AdMobMyAndroidAdapter.Instance().destroyBanner();
		
	}
	
	
	public void Download()
	{
		
		SmartFoxManager.Log("download");
		
		// Reads 0 when the key is missing, so the first download stores 1.
		PlayerPrefs.SetInt("orcsdownload", PlayerPrefs.GetInt("orcsdownload", 0) + 1);
		PlayerPrefs.Save();
		
		panel.BringIn("Menu");
		
        InputManager.OpenURL(purchasesiteandroid );
	
	}
	
	public void HideMe()
	{
		
		panel.BringIn("Menu");
	
	}

	
}
