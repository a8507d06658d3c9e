/*
 * Persists across scene loads to run Android in-app billing and Unity rewarded ads for the shop.
 * Start subscribes the purchase, consume and setup callbacks, connects billing and initializes
 * ads. Once setup finishes, product details are requested, their localized prices are written into
 * the shop buttons and the offer price is stored. Loading scene index 1 makes OnLevelWasLoaded
 * find the camera, GUI and analytics objects that later callbacks use: rewards and unlocks go to
 * the camera, purchase outcomes to the GUI and event names to the analytics object, all through
 * SendMessage. get_money_back is shared between TrueGetMoneyBack and the ad result callback to
 * pick the reward size.
 */
using UnityEngine;

using Firebase;
using Firebase.Database;

public class billing : MonoBehaviour {

    /// <summary>
    /// These scene references are looked up only in OnLevelWasLoaded for scene 1, so they stay null
    /// until that scene has loaded; the ad and purchase callbacks that use cam and main_gui rely on
    /// that lookup having run.
    /// </summary>
    private GameObject main_gui;
    private GameObject cam ;
    private GameObject free_money_button;
    private GameObject analit;
    /// <summary>
    /// Set by TrueGetMoneyBack just before its ad is shown and cleared after a finished ad pays
    /// out, so HandleShowResultt can tell the two ad entry points apart.
    /// </summary>
    private bool get_money_back;
    /// <summary>
    /// Set when the retrieved inventory shows silver as bought, so OnLevelWasLoaded can send the
    /// unlock again to a camera found later.
    /// </summary>
    private bool silver_allready_bayed = false;
    private GameObject shoop_root;

    /// <summary>
    /// When ticked in the inspector, every load of scene 1 grants 5000 through TakeMoney.
    /// </summary>
    public bool SuperUser;

    /// <summary>
    /// Default price text sent to the camera on scene 1 until product retrieval replaces it with
    /// price plus currency code.
    /// </summary>
    private string offer_cost = "4.99$";

	void Start () {
        // Keeps this object alive across scene loads so the billing callbacks and OnLevelWasLoaded
        // keep running.
        DontDestroyOnLoad(this.gameObject);

        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

        // Product retrieval is subscribed only later, inside OnBillingConnected, once setup has
        // finished.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        AndroidInAppPurchaseManager.Client.Connect();
        UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }
    void OnLevelWasLoaded(int lev)
    {
        // Only scene index 1 is handled; loading any other scene does nothing here.
        if(lev == 1)
        {
            analit = GameObject.FindGameObjectWithTag("analit");
            cam = GameObject.FindGameObjectWithTag("MainCamera");
            // Sends the current offer price, which is still the default if product details have
            // not arrived yet.
            cam.SendMessage("OfferCost", offer_cost, SendMessageOptions.DontRequireReceiver);
            main_gui = GameObject.FindGameObjectWithTag("GUI");
            shoop_root = main_gui.transform.Find("constructor/shop").gameObject;
            free_money_button = main_gui.transform.Find("constructor/shop/free").gameObject;
            // Applies the silver unlock again to this scene's camera when an earlier inventory
            // check already found it bought.
            if (silver_allready_bayed) cam.SendMessage("UnlockSilverSkin", SendMessageOptions.DontRequireReceiver);

            // Fills the button prices from whatever products the inventory holds at this moment.
            SetCosts();

            if (SuperUser) cam.SendMessage("TakeMoney", 5000, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Reached through SendMessage. Logs analytics, then shows a rewarded video only if one is
    /// ready; with no ad ready nothing is shown and no reward follows. This path does not set
    /// get_money_back.
    /// </summary>
    void GetFreeMoney()
    {
        print("free get");
        if (analit != null)
        {
            analit.SendMessage("SetCat", "moneyFree", SendMessageOptions.DontRequireReceiver);
            analit.SendMessage("SendEvent", "GetFree", SendMessageOptions.DontRequireReceiver);
        }

        if (UnityEngine.Advertisements.Advertisement.IsReady())
        {
            print("is ready");
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = HandleShowResultt };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Same as GetFreeMoney, but raises get_money_back before showing the ad, so a finished video
    /// grants 5 instead of 6. The flag is raised only when an ad is actually ready.
    /// </summary>
    void TrueGetMoneyBack()
    {
        if (analit != null)
        {
            analit.SendMessage("SetCat", "moneyFree", SendMessageOptions.DontRequireReceiver);
            analit.SendMessage("SendEvent", "GetBackMoney", SendMessageOptions.DontRequireReceiver);
        }

        if (UnityEngine.Advertisements.Advertisement.IsReady())
        {
            get_money_back = true;
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = HandleShowResultt };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Called by Unity Ads when the video ends. The analytics event fires for every result, but
    /// money reaches the camera only on Finished: 6 on the plain path, or 5 when get_money_back is
    /// set, which also clears it. Skipped or failed results leave the flag unchanged.
    /// </summary>
    private void HandleShowResultt(UnityEngine.Advertisements.ShowResult result)
    {
        if (analit != null)
        {
            analit.SendMessage("SetCat", "moneyFree", SendMessageOptions.DontRequireReceiver);
            analit.SendMessage("SendEvent", "GetItForFree", SendMessageOptions.DontRequireReceiver);
        }

        if (result == UnityEngine.Advertisements.ShowResult.Finished)
        {
            if (!get_money_back) cam.SendMessage("TakeMoney", 6, SendMessageOptions.DontRequireReceiver);
            else
            {
                cam.SendMessage("TakeMoney", 5, SendMessageOptions.DontRequireReceiver);
                get_money_back = false;
            }
        }
    }

    /// <summary>
    /// Entry point for the silver skin purchase; its SKU is the literal string "silver".
    /// </summary>
    void BaySilver()
    {
        print("TrueBaySilver");
        TrueBay("silver");
    }

    /// <summary>
    /// Logs the attempt, then starts a store purchase; the outcome arrives later in
    /// OnProductPurchased.
    /// </summary>
    void TrueBay(string sku)
    {
        print("true bay");
        if (analit != null)
        {
            analit.SendMessage("SetCat", "money", SendMessageOptions.DontRequireReceiver);
            analit.SendMessage("SendEvent", "TryBay:" + sku, SendMessageOptions.DontRequireReceiver);
        }
        AndroidInAppPurchaseManager.Client.Purchase(sku);
    }

    void consume(string sku)
    {
        // Consumes the given SKU directly; OnProductPurchased consumes on its own without calling
        // this.
        AndroidInAppPurchaseManager.Client.Consume(sku);
    }

    /// <summary>
    /// Maps each successful SKU to its grant. Numeric SKUs give that many coins (SKU "500" sends
    /// TakeMoney 500), "offer" sends GetOffer, and "silver" unlocks the skin and sets the "siver"
    /// key. Every recognized SKU also stores the same fixed value under "ads". An unrecognized SKU
    /// gets no grant but is still consumed and reported to the GUI.
    /// </summary>
    void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            if (analit != null)
            {
                analit.SendMessage("SetCat", "money", SendMessageOptions.DontRequireReceiver);
                analit.SendMessage("SendEvent", "BaySaccess:" + result.purchase.SKU, SendMessageOptions.DontRequireReceiver);
            }
            if (result.purchase.SKU == "20")
            {
                cam.SendMessage("TakeMoney", 20, SendMessageOptions.DontRequireReceiver);
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "50")
            {
                cam.SendMessage("TakeMoney", 50, SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "150")
            {
                cam.SendMessage("TakeMoney", 150, SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "500")
            {
                cam.SendMessage("TakeMoney", 500, SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "1000")
            {
                cam.SendMessage("TakeMoney", 1000, SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "3000")
            {
                cam.SendMessage("TakeMoney", 3000, SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "5000")
            {
                cam.SendMessage("TakeMoney", 5000, SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "offer")
            {
                cam.SendMessage("GetOffer", SendMessageOptions.DontRequireReceiver);                
                PlayerPrefs.SetInt("ads", 56879);
            }
            if (result.purchase.SKU == "silver")
            {
                cam.SendMessage("UnlockSilverSkin", SendMessageOptions.DontRequireReceiver);
                PlayerPrefs.SetInt("siver", 1);
                PlayerPrefs.SetInt("ads", 56879);
            }

            // Every SKU except silver is consumed so it can be bought again; silver stays owned
            // and is found again through the inventory in OnRetrieveProductsFinised.
            if (result.purchase.SKU != "silver") AndroidInAppPurchaseManager.Client.Consume(result.purchase.SKU);

            // The GUI is told about the purchase only after the grant messages have been sent.
            main_gui.SendMessage("PurchaseComplete", result.purchase.SKU, SendMessageOptions.DontRequireReceiver);
        }
        // On failure the GUI gets PurchaseError. If the inventory still lists the SKU as
        // purchased, a SKU other than silver is consumed, and silver stays owned.
        if (result.isFailure)
        {
            if (analit != null)
            {
                analit.SendMessage("SetCat", "money", SendMessageOptions.DontRequireReceiver);
                analit.SendMessage("SendEvent", "BayFailure:" + result.Message, SendMessageOptions.DontRequireReceiver);
            }
            main_gui.SendMessage("PurchaseError", result.purchase.SKU, SendMessageOptions.DontRequireReceiver);
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(result.purchase.SKU))
                if (result.purchase.SKU != "silver") AndroidInAppPurchaseManager.Client.Consume(result.purchase.SKU);
        }
    }

    /// <summary>
    /// Consume results are ignored; grants are given at purchase time.
    /// </summary>
    void OnProductConsumed(BillingResult result)
    {
    }

    /// <summary>
    /// Runs when billing setup finishes. It subscribes to product retrieval first and then requests
    /// product details, so the retrieval callback is in place before the request.
    /// </summary>
    void OnBillingConnected(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
        AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
    }

    /// <summary>
    /// Writes the localized price of each matching SKU into the child path
    /// "&lt;SKU&gt;/Button/Text" under the shop; SKU "150" updates 150/Button/Text. SKUs without a
    /// branch here, including offer and silver, are skipped.
    /// </summary>
    void SetCosts()
    {
        foreach (GoogleProductTemplate obj in AndroidInAppPurchaseManager.Client.Inventory.Products)
        {
            if (obj.SKU == "20")
            {
                shoop_root.transform.Find("20/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "50")
            {
                shoop_root.transform.Find("50/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "150")
            {
                shoop_root.transform.Find("150/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "500")
            {
                shoop_root.transform.Find("500/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "1000")
            {
                shoop_root.transform.Find("1000/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "1500")
            {
                shoop_root.transform.Find("1500/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "3000")
            {
                shoop_root.transform.Find("3000/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "5000")
            {
                shoop_root.transform.Find("5000/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
        }

    }

    /// <summary>
    /// Runs the same price writes as SetCosts on freshly retrieved products. For the offer it
    /// builds the text from Price and PriceCurrencyCode instead of the localized string and passes
    /// it to the camera if one exists. The silver ownership check sits inside the product loop, so
    /// it runs only when at least one product came back.
    /// </summary>
    void OnRetrieveProductsFinised(BillingResult result)
    {
        foreach (var obj in AndroidInAppPurchaseManager.Client.Inventory.Products)
        {
            if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("silver"))
            { 
            	silver_allready_bayed = true;
            	if(cam != null) cam.SendMessage("UnlockSilverSkin", SendMessageOptions.DontRequireReceiver); 
                PlayerPrefs.SetInt("siver", 1);
                PlayerPrefs.SetInt("ads", 56879);
            	}
            if (obj.SKU == "20")
            {
                shoop_root.transform.Find("20/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "50")
            {
                shoop_root.transform.Find("50/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "150")
            {
                shoop_root.transform.Find("150/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "500")
            {
                shoop_root.transform.Find("500/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "1000")
            {
                shoop_root.transform.Find("1000/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "1500")
            {
                shoop_root.transform.Find("1500/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "3000")
            {
                shoop_root.transform.Find("3000/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "5000")
            {
                shoop_root.transform.Find("5000/Button/Text").GetComponent<UnityEngine.UI.Text>().text = obj.LocalizedPrice;
            }
            if (obj.SKU == "offer")
            {
                // A Price of 4.99 with code USD gives "4.99USD", unlike the "$" form of the
                // default.
                offer_cost = obj.Price.ToString() + obj.PriceCurrencyCode;
            
                if(cam != null) cam.SendMessage("OfferCost", offer_cost, SendMessageOptions.DontRequireReceiver); 
            }
        }
    }

    /// <summary>
    /// Shows the free-money button only while a rewarded ad is ready. This is checked every frame
    /// once scene 1 has supplied the button.
    /// </summary>
    void Update()
    {
        if(free_money_button != null)
        {
            if (UnityEngine.Advertisements.Advertisement.IsReady()) free_money_button.SetActive(true);
            else free_money_button.SetActive(false);
        }
    }
}
