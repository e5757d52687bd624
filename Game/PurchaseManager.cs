/*
 * Connects the Unibill store to the game. It registers handlers with Unibiller, starts purchases
 * by product id, and turns completed or refunded purchases into diamonds, subscriptions, lifetime
 * access or a level unlock. Points and subscription months are sent to the game server by
 * coroutines, and static events tell listeners about new points and subscriptions. One instance
 * survives scene loads, and the store handlers are attached when that instance starts.
 */
using UnityEngine;
using Unibill;
using System.Collections;
using System.Collections.Generic;
using System;

public class PurchaseManager : MonoBehaviour {
	
    /// <summary>
    /// Start with empty delegates so they can be raised without a null check when nobody listens.
    /// </summary>
    public static event Action<int> OnPurchasedPoints = delegate { };

    public static event Action OnPurchasedSubscription = delegate { };
	
	/// <summary>
	/// Passed to setTrialMode when a lifetime or monthly purchase ends trial mode.
	/// </summary>
	public GameObject upgrade;

	private static PurchaseManager privInstance = null;
	
	// Use this for initialization
	public void Start()
	{
		// The first instance is kept across scene loads; later copies are destroyed at once, so
		// handlers are registered only once.
		if (privInstance == null)
		{
			privInstance = this;
			DontDestroyOnLoad(gameObject);
			initialize();
		}
		else
		{
			DestroyImmediate(this.gameObject);
		}
	}
	
	private void initialize() {
		SmartFoxManager.LogError("going to init unibill");
		// Handlers are attached before Initialise so the ready callback is not missed.
		Unibiller.onPurchaseCompleteEvent += onPurchaseComplete;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		
		Unibiller.onPurchaseDeferred += onDeferred;
		Unibiller.onPurchaseRefunded += onPurchaseRefunded;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
		Unibiller.onBillerReady += onBillerReady;


        Unibiller.Initialise(null);
		 
		SmartFoxManager.Log("after initialise");
	}

	public static void onBillerReady(UnibillState state) {
		SmartFoxManager.LogError("biller ready result:"+state);
        // Lists purchasable items in the log unless initialisation failed critically.
        if(state != UnibillState.CRITICAL_ERROR) {
            Debug.Log ("Available items:");
            foreach (var item in Unibiller.AllPurchasableItems)
            {
                if (item.AvailableToPurchase)
                {
                    Debug.Log (string.Join (" - ", new string[]{item.localizedTitle,
                        item.localizedDescription,
                        item.isoCurrencySymbol,
                        item.priceInLocalCurrency.ToString(),
                        item.localizedPriceString}));
                }
            }
        }
	}
	
	private static void onDeferred(PurchasableItem item) {
		SmartFoxManager.Log("Purchase deferred blud: " + item.Id);
	}

    private static void onTransactionsRestored(bool success) {
        SmartFoxManager.Log("Transactions restored:" +success);
    }
	
	public static void Purchase(string purchasableId) {
		SmartFoxManager.LogError("initing purchase for purchasableid:"+purchasableId);
		Unibiller.initiatePurchase(purchasableId, string.Empty);
	}
	
	
	#region transactions
    public void PurchasedPoints (int points, string receipt) {
        SmartFoxManager.Log("purchasePoints");

        // boughtPoints is the amount not yet confirmed by the server, while savings is the balance
        // shown to the player.
        SmartFoxManager.Instance.boughtPoints += points;
        SmartFoxManager.purchase25kCalled = false;
		
		SmartFoxManager.metroProductPurchased = string.Empty;

        SmartFoxManager.Instance.savings += points;
        if (SmartFoxManager.Instance.userId != "0") {
            // When userId is "0" nothing is sent and the amount stays pending in boughtPoints;
            // otherwise the whole pending total is sent, not just this purchase.
            StartCoroutine(purchasePointsRemote(SmartFoxManager.Instance.boughtPoints, receipt));
        }

        // Refunds reach here with a negative amount, so listeners also see negative values.
        OnPurchasedPoints(points);
    }

    private IEnumerator purchasePointsRemote(int points, string receipt) {
        SmartFoxManager.Log("purchasePointsRemote");
        WWWForm form = new WWWForm();
        form.AddField("version", "2");
        form.AddField("points", points);
		// Zero months marks this as a points-only update.
		form.AddField("months", (int)0);
		form.AddField("receipt", string.IsNullOrEmpty(receipt) ? "none" : receipt);
        SmartFoxManager.addLoginInfo(form);

        using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl + "/server/updatepoints.php", form))
        {
            yield return serverWWW;
SmartFoxManager.LogError("purchasemanager.cs here points to pass:"+points);
            if (string.IsNullOrEmpty(serverWWW.error))
            {
SmartFoxManager.LogError("purchasemanager.cs text:"+serverWWW.text+" points passed:"+points+" points:"+SmartFoxManager.Instance.boughtPoints);
                string content = serverWWW.text.Trim();
                int p = 0;
                Int32.TryParse(content, out p);
				// The pending total is cleared only when the server echoes the exact amount sent;
				// e.g. 25000 pending plus a 125000 pack sends 150000 and clears only on a reply of
				// 150000, else it is resent with the next purchase.
				if(p == points) {
                	SmartFoxManager.Instance.boughtPoints = 0;
				}
SmartFoxManager.LogError("2purchasemanager.cs text:"+serverWWW.text+" points passed:"+points+" points:"+SmartFoxManager.Instance.boughtPoints);
            }
            else
            {
                SmartFoxManager.LogError("purchasemanager.cs error:" + serverWWW.error+" points:"+SmartFoxManager.Instance.boughtPoints);
            }
        }
    }
    #endregion
    #region subscriptions

    public void PurchasedSubscription(int months, string receipt) {
        SmartFoxManager.LogError("got purchase subscription receipt");
        // Months are sent only for a logged-in user; the reply is only logged.
        if (SmartFoxManager.Instance.userId != "0") {
            StartCoroutine(purchaseSubscriptionRemote(months,receipt));
        }
        OnPurchasedSubscription();
    }

    private IEnumerator purchaseSubscriptionRemote(int months, string receipt) {
        SmartFoxManager.LogError("sending subscription to server");
        WWWForm form = new WWWForm();
        form.AddField("version", "2");
        form.AddField("months", months);
        form.AddField("points", -1234);
		form.AddField("receipt", string.IsNullOrEmpty(receipt) ? "none" : receipt);
        SmartFoxManager.addLoginInfo(form);

        using (WWW serverWWW = new WWW(SmartFoxManager.parentUrl + "/server/updatepoints.php", form))
        {
            yield return serverWWW;
SmartFoxManager.LogError("purchasemanager.cs here subscription");
            if (string.IsNullOrEmpty(serverWWW.error))
            {
SmartFoxManager.LogError("purchasemanager.cs text:"+serverWWW.text);
            }
            else
            {
                SmartFoxManager.LogError("purchasemanager.cs error:" + serverWWW.error);
            }
        }
    }
    #endregion

	public static int DiamondsFromPurchaseId(string item)  {

		// Matching ignores letter case, and each tier has two store ids; null, empty or unknown
		// ids give 0.
		if(string.IsNullOrEmpty(item)) { return 0; }
		switch (item.ToLower())
		{
			case "com.solmevik.dogfight.25k":
			case "000000059517":
				return 25000;
			case "com.solmevik.dogfight.125k":
			case "000000059520":
				return 125000;
			case "com.solmevik.dogfight.250k":
			case "000001005516":
				return 250000;
			case "com.solmevik.dogfight.1000k":
			case "000001005517":
				return 1000000;
			case "com.solmevik.dogfight.5000k":
			case "000001005518":
				return 5000000;
			default:
				return 0;
		}
	}
	
	public void onPurchaseFailed(PurchaseFailedEvent ev) {
		PurchasableItem item  = ev.PurchasedItem;
		SmartFoxManager.LogError("failed purchase for:"+item+" reason:"+ev.Reason);
		// Resets the purchase flags so a new purchase can be started.
		SmartFoxManager.purchase25kCalled = false;
		
		SmartFoxManager.metroProductPurchased = string.Empty;

	}
	
	public void onPurchaseRefunded(PurchasableItem item) {
		SmartFoxManager.LogError("purchase refunded for:"+item.name);
		// Refunds reuse the points path with a negated amount, e.g. a refunded 25000 pack removes
		// 25000 from savings.
		PurchasedPoints(-DiamondsFromPurchaseId(item.Id), null);
	}
	
    /// <summary>
    /// Handles the purchase complete event.
    /// </summary>
    /// <param name="ev">The purchase event</param>
    public void onPurchaseComplete(PurchaseEvent ev) {
		PurchasableItem e = ev.PurchasedItem;
		SmartFoxManager.LogError("purchase completed:"+e);
		// The receipt is forwarded so the server update can include it.
		purchaseCompleteFromId(e.Id, ev.Receipt);
	}
	
	private void purchaseCompleteFromId(string productIdentifier, string receipt) {
		// Computed before the empty check; DiamondsFromPurchaseId returns 0 for an empty id, so
		// this does not throw.
		int diamonds = DiamondsFromPurchaseId(productIdentifier);

        SmartFoxManager.Log("purchased product: " + productIdentifier + ", quantity: " + diamonds);

        if (string.IsNullOrEmpty(productIdentifier)) {
			return;
		}
		
        // Diamond packs are checked first, then subscriptions, then lifetime ids, then the level
        // unlock; unmatched ids only reach the final save.
        if (diamonds != 0) {
            PurchasedPoints(diamonds, receipt);
        } else if (productIdentifier.ToLower() == "com.solmevik.dogfight.allaccess"
				   || productIdentifier.ToLower() == "com.solmevik.dogfight.1month"
                   || productIdentifier.ToLower() == "monthly"
                   || productIdentifier.ToLower() == "dogfight.monthly"
				   || productIdentifier.ToLower() == "com.solledex.dogfight.subscription1m"
				   || productIdentifier.ToLower() == "com.solmevik.dogfight.3month"
				   || productIdentifier.ToLower() == "com.solledex.dogfight.subscription3tm"
                   || productIdentifier.ToLower() == "com.solmevik.dogfight.1year")
        {
            PlayerPrefs.SetString("com.solledex.dogfight.subscription1m", "yes");
            PlayerPrefs.SetString("dogfightregistration", DateTime.Now.ToString("yyyy-MM-dd"));
            SmartFoxManager.Instance.boughtMonthly = DateTime.Now.ToString("yyyy-MM-dd");
			
			// Three-month ids give 3 and the yearly id gives 12; every other subscription id
			// counts as one month.
			int months = 1;
			if(productIdentifier.ToLower() == "com.solmevik.dogfight.3month"
				   || productIdentifier.ToLower() == "com.solledex.dogfight.subscription3tm") {
				months = 3;
			} else if(productIdentifier.ToLower() == "com.solmevik.dogfight.1year") {
				months = 12;
			}
			
            PurchasedSubscription(months, receipt);
        } else if(productIdentifier.ToLower() == "monthly"){
            PlayerPrefs.SetString("com.solledex.dogfight.subscription1m", "yes");
            PlayerPrefs.SetString("dogfightregistration", DateTime.Now.ToString("yyyy-MM-dd"));
            SmartFoxManager.Instance.boughtMonthly = DateTime.Now.ToString("yyyy-MM-dd");
			
            SmartFoxManager.Instance.setTrialMode(false, upgrade);
        } else if(productIdentifier.ToLower()=="lifetime"
            || productIdentifier.ToLower()=="dogfightregistration"
			|| productIdentifier=="000000059521") {
            // Lifetime access sets both registration flags and leaves trial mode.
            PlayerPrefs.SetString("dogfightregistration", "yes");
            PlayerPrefs.SetString("Lifetime","yes");
            SmartFoxManager.Instance.setTrialMode(false, upgrade);
        } else if(productIdentifier=="unlocklevelone"
				  || productIdentifier=="000001005519") {
			SmartFoxManager.Instance.isLockedLevelOne = false;
		}
        // Persists every PlayerPrefs flag set above.
        PlayerPrefs.Save();
	}
}
