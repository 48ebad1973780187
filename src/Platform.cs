/*
 * Bridges the game to the Android activity through Unity's Java interop. PlatformInit looks up
 * UnityPlayer.currentActivity once and caches it, with its class, in statics. Every static wrapper
 * then forwards one call to a named method on that activity, and does nothing while the handle is
 * null, as it is off Android or before PlatformInit. A single persistent Platform instance
 * receives results back as messages sent by name (ad dismissal, purchase success, daily bonus) and
 * turns them into GlobalManager updates or controller callbacks. Ad state lives in statics:
 * isFullScreenShowing gates the dismissal callback, and IsFullScreenReady caches the native
 * readiness answer but reports false once the game is ad-free.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    /// <summary>
    /// Seconds the fake loading screen is meant to last in total; PlatformInit subtracts the time
    /// the native side reports as already passed.
    /// </summary>
    private const float fakeLoadingTime = 5.0f;
    /// <summary>
    /// A jewel purchase crediting more than this many jewels also switches on ad-free mode; exactly
    /// 50 does not.
    /// </summary>
    private const int ADFREE_JEWEL = 50;
    /// <summary>
    /// The same threshold for money purchases: crediting more than 5000 money switches on ad-free
    /// mode.
    /// </summary>
    private const int ADFREE_MONEY = 5000;

    //the only thing we can't do in platform code! (calling Java's static var).
    //Call other Java's logic is not encouraged
    public static AndroidJavaClass jc = null;
    /// <summary>
    /// Handle to the running Unity activity; every wrapper below checks it for null, so leaving it
    /// null turns them all into no-ops.
    /// </summary>
    public static AndroidJavaObject currentActivity = null;

    //extra time left when loading ads picture, minus loading time and revive picture showing time
    public static float fakeLoadingTimeLeft = 0.0f;

    /// <summary>
    /// Set only when a full-screen ad is asked to show; FullScreenCloseCallBack ignores dismissals
    /// while it is false.
    /// </summary>
    public static bool isFullScreenShowing = false;
    /// <summary>
    /// Once true, OnAndroidCreate re-reads currentActivity from the Java class instead of keeping
    /// the old handle.
    /// </summary>
    public static bool isFakeLoadingHideen = false;

    /// <summary>
    /// Singleton reference to the first Platform started; later copies destroy themselves in Start.
    /// </summary>
    public static Platform instance = null;

    // Use this for initialization
    void Start()
    {
        // A second Platform, for example one in a scene that is loaded again, removes its whole
        // GameObject, so only the first one receives native messages.
        if (instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        instance = this;
        // Keeps the instance across scene loads so that native messages sent by name still find
        // it.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Refreshes the cached activity when the native side reports a new onCreate, but only after
    /// the fake loading image was hidden and the Java class was looked up.
    /// </summary>
    void OnAndroidCreate()
    {
        if (isFakeLoadingHideen && jc != null)
        {
            //fake loading image is hided, we have to use Java's currentActivity directly to all activities
            currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
    #region Global Function

    /// <summary>
    /// Must run before any wrapper below does anything. When a handle is already cached, it only
    /// resets fakeLoadingTimeLeft to zero.
    /// </summary>
    public static void PlatformInit()
    {
        fakeLoadingTimeLeft = 0.0f;

        // Off Android both handles are cleared, so every wrapper in this class becomes a no-op,
        // and fakeLoadingTimeLeft stays 0.
        if (Application.platform != RuntimePlatform.Android)
        {
            jc = null;
            currentActivity = null;
            return;
        }

        //if we can detect un-null currentActivity, it means java already reassembled again,
        //no need to redo any initialization
        if (currentActivity != null)
        {
            // Returning here keeps fakeLoadingTimeLeft at the 0 set above instead of asking the
            // activity again.
            return;
        }

        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        if (jc != null)
        {
            currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        if (currentActivity != null)
        {
            // Remaining fake loading time. With 1.8 seconds already passed natively this gives 5.0
            // - 1.8 = 3.2; if more than 5 seconds have passed, the value is negative.
            fakeLoadingTimeLeft = Platform.fakeLoadingTime - currentActivity.Call<float>("internalGetPassedTime");
        }
    }

    public static void HideFakeLoading()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalHideFakeLoading");
            // Set only when there was an activity to call, so OnAndroidCreate never refreshes the
            // handle before this call has succeeded.
            isFakeLoadingHideen = true;
        }
    }

    public static void ShowFullScreen()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalShowFullScreenSmall");
            // Marks the ad as showing so the later dismissal message is acted on; CloseFullScreen
            // does not clear this flag.
            isFullScreenShowing = true;
        }
    }

    public static void CloseFullScreen()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCloseFullScreenSmall");
        }
    }

    //use this function rather than currentActivity.Call directly
    //because ad-free scene will have race conditions with onAdLoaded callbacks
    private static bool isFullScreenReady = false;
    public static bool IsFullScreenReady()
    {
        // Ad-free wins over the cache: even a readiness already cached as true is reported as
        // false.
        if (GlobalManager.isAdFree)
        {
            return false;
        }

        if (currentActivity != null && isFullScreenReady == false)
        {
            // Java is asked only while the ad is not yet ready; once it answers true, later calls
            // return the cached true without calling Java.
            isFullScreenReady = currentActivity.Call<bool>("internalIsFullScreenSmallReady");
        }
        return isFullScreenReady;
    }

    public static void ShowFullScreenExit()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalShowFullScreenSmallExit");
            // Uses the same flag as ShowFullScreen, so dismissing this exit ad also goes through
            // FullScreenCloseCallBack.
            isFullScreenShowing = true;
        }
    }
    public static void ShowMoreGames()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMoreGames");
        }
    }

    public static void ShowFeatureView(int index)
    {
        // Feature views are suppressed entirely in ad-free mode; closing them is not.
        if (currentActivity != null && !GlobalManager.isAdFree)
        {
            currentActivity.Call("internalShowFeatureView", index);
        }
    }

    public static void CloseFeatureView()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCloseFeatureView");
        }
    }
    //called from AndroidPlugin.java onFullScreenDismissed, fallback to UIController/GameController
    //because all JAVA logic is called by currentActivity, and Unity listener is persistently reattached in every onCreate()
    void FullScreenCloseCallBack()
    {
        //we don't know the reason, so maybe unity was pauesed for some reason
        if (!isFullScreenShowing)
        {
            return;
        }

        //isFullScreenShowing will only be set to true once we called ShowFullScreenSmall successfully
        //all native success callbacks will perform Unity logic and set isFullScreenShowing to false (including Failed callbacks)
        if (GlobalManager.inMainGame)
        {
            // During a game the dismissal goes to GameController, and elsewhere to UIController;
            // this method does not reset isFullScreenShowing itself.
            GameController.GetInstance().FullScreenCloseCallBack();
        }
        else
        {
            UIController.GetInstance().FullScreenCloseCallBack();
        }
    }
    #endregion
    #region Google Play service-IAP
    //GOOGLE, use async callback
    void OnPurchaseJewelSuccess(string content)
    {
        // content is the credited amount as text, e.g. "60"; non-numeric text credits 0 and never
        // reaches the ad-free threshold.
        int addAmount = 0;
        //convert result to int
        if (!int.TryParse(content, out addAmount))
        {
            addAmount = 0;
        }

        GlobalManager.ChangeTotalJewel(addAmount);
        // if it is Set AD free item , will set the ad free
        if (addAmount > ADFREE_JEWEL)
        {
            // For example, 60 jewels adds 60 and turns on ad-free mode; 50 or fewer only adds
            // jewels.
            GlobalManager.SetAdFree();
        }
    }

    void OnPurchaseMoneySuccess(string content)
    {
        int addAmount = 0;
        //convert result to int
        if (!int.TryParse(content, out addAmount))
        {
            addAmount = 0;
        }

        // For example, "6000" adds 6000 money and, being over 5000, also turns on ad-free mode.
        GlobalManager.ChangeTotalMoney(addAmount);
        // if it is Set AD free item , will set the ad free
        if (addAmount > ADFREE_MONEY)
        {
            GlobalManager.SetAdFree();
        }
    }

    public static void Purchase(int skuId, int addAmount)
    {
        if (currentActivity != null)
        {
            // Only the sku id goes to the native purchase flow; the credited amount comes back
            // later as text through the success messages above.
            currentActivity.Call("internalPurchase", skuId);
        }
    }
    public static void Rate()
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalDirectToMarket");
        }
    }
    #endregion

    #region Daily Bonus
    void SetDailyBouns(string content)
    {
        // content is the number of consecutive login days; unparsable text becomes 0, but the
        // bonus is still flagged to show.
        int continousLoginDays= 0;
        //convert result to int
        if (!int.TryParse(content, out continousLoginDays))
        {
            continousLoginDays = 0;
        }

        GlobalManager.needShowDailyBounus = true;
        GlobalManager.continousLoginDays = continousLoginDays;
    }

    public static void DailyBonusCallBack()
    {
        if (currentActivity != null)
        {
            // Like the other wrappers, this is a no-op until PlatformInit has found an activity.
            currentActivity.Call("internalSetDailyBonus");
        }
    }
    #endregion

    #region Flurry
    /// <summary>
    /// Each analytics wrapper from here on passes its string unchanged to the native method named
    /// in its call, and does nothing when there is no activity.
    /// </summary>
    public static void LevelStartFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalLevelStartFlurrySend", s);
        }
    }

    public static void LevelWinFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalLevelWinFlurrySend", s);
        }
    }

    public static void LevelFailFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalLevelFailFlurrySend", s);
        }
    }

    public static void EndlessWave1FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalEndlessWave1FlurrySend", s);
        }
    }

    public static void EndlessWave2FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalEndlessWave2FlurrySend", s);
        }
    }

    public static void GunPurchaseFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalGunPurchaseFlurrySend", s);
        }
    }

    public static void GunUpgrade1FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalGunUpgrade1FlurrySend", s);
        }
    }

    public static void GunUpgrade2FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalGunUpgrade2FlurrySend", s);
        }
    }

    public static void GunUpgrade3FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalGunUpgrade3FlurrySend", s);
        }
    }

    public static void GunUpgrade4FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalGunUpgrade4FlurrySend", s);
        }
    }

    public static void GunUpgrade5FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalGunUpgrade5FlurrySend", s);
        }
    }

    public static void MeleePurchaseFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMeleePurchaseFlurrySend", s);
        }
    }

    public static void MeleeUpgrade1FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMeleeUpgrade1FlurrySend", s);
        }
    }

    public static void MeleeUpgrade2FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMeleeUpgrade2FlurrySend", s);
        }
    }

    public static void MeleeUpgrade3FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMeleeUpgrade3FlurrySend", s);
        }
    }

    public static void MeleeUpgrade4FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMeleeUpgrade4FlurrySend", s);
        }
    }

    public static void MeleeUpgrade5FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalMeleeUpgrade5FlurrySend", s);
        }
    }

    public static void CharacterPurchaseFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCharacterPurchaseFlurrySend", s);
        }
    }

    public static void CharacterUpgrade1FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCharacterUpgrade1FlurrySend", s);
        }
    }

    public static void CharacterUpgrade2FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCharacterUpgrade2FlurrySend", s);
        }
    }

    public static void CharacterUpgrade3FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCharacterUpgrade3FlurrySend", s);
        }
    }

    public static void CharacterUpgrade4FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCharacterUpgrade4FlurrySend", s);
        }
    }

    public static void CharacterUpgrade5FlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalCharacterUpgrade5FlurrySend", s);
        }
    }

    public static void LTOShowFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalLTOShowFlurrySend", s);
        }
    }

    public static void LTOBuyFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("internalLTOBuyFlurrySend", s);
        }
    }

    public static void LTOSuccessFlurrySend(string s)
    {
        if (currentActivity != null)
        {
            currentActivity.Call("interanlLTOSuccessFlurrySend", s);
        }
    }

    #endregion
}
