/*
 * Drives the in-game store panel: it shows and hides the panel, turns clicks on three paid
 * power-up buttons into IAP transactions sent to Store.Instance, and turns clicks on three free
 * buttons into rewarded ads through BxAds. Start must run before any click, since it binds each
 * button to its handler and installs the default transaction callbacks. Paid purchases copy the
 * current OnSuccess and OnFail delegates into each transaction. A finished rewarded ad comes back
 * through RewardedAdSuccess, which grants five of the matching power-up, saves the store and then
 * forwards the id to OnRewardedAdSuccess.
 */
using System;
using UnityEngine;

using Market;

public class StoreGUIHandler : MonoBehaviour
{
    #region enums

    /// <summary>
    /// Ids sent with each rewarded ad and matched again in RewardedAdSuccess; they take the
    /// implicit values 0, 1 and 2 in declaration order.
    /// </summary>
    private enum FreePwId
    {
        ExtraCat,
        Airstrike,
        Fats
    }

    #endregion

    /// <summary>
    /// Copied into each paid transaction at click time; while the event is null it adds nothing to
    /// the transaction.
    /// </summary>
    public event Market.TransactionHandler OnSuccess;
    public event Market.TransactionHandler OnFail;

    /// <summary>
    /// Raised after a reward has been handled, with the reward id, even when that id matched no
    /// power-up.
    /// </summary>
    public event BxAds.RewardedAdHandler OnRewardedAdSuccess;

    #region setter

    /// <summary>
    /// Each setter clears the event before adding, so it replaces every earlier subscriber instead
    /// of joining them; passing null leaves the event empty.
    /// </summary>
    public void setOnSuccess(Market.TransactionHandler evt) { OnSuccess = null; OnSuccess += evt; }
    public void setOnFail(Market.TransactionHandler evt) { OnFail = null; OnFail += evt; }
    public void setOnRewardedAdSuccess(BxAds.RewardedAdHandler evt) { OnRewardedAdSuccess = null; OnRewardedAdSuccess += evt; }

    #endregion

    #region final&private properties

    [SerializeField]
    private GameObject _storeGUI;

    [SerializeField]
    private Button _pwExtraCatButton;

    [SerializeField]
    private Button _pwAirstrikeButton;

    [SerializeField]
    private Button _pwFatsButton;

    [SerializeField]
    private Button _pwFreeExtraCatButton;

    [SerializeField]
    private Button _pwFreeAirstrikeButton;

    [SerializeField]
    private Button _pwFreeFatsButton;

    /// <summary>
    /// Changes only through openStore and closeStore, so activating _storeGUI any other way leaves
    /// this flag stale.
    /// </summary>
    private bool _storeOpen = false;

    #endregion

    #region getter/setters

    #region getter/setters - GameObject

    /// <summary>
    /// Returns StoreGUI
    /// </summary>
    public GameObject _StoreGUI
    {
        get { return _storeGUI; }
        set { _storeGUI = value; }
    }

    /// <summary>
    /// Returns PWExtraCatButton
    /// </summary>
    public Button _PWExtraCatButton
    {
        get { return _pwExtraCatButton; }
        set { _pwExtraCatButton = value; }
    }

    /// <summary>
    /// Returns PWAirstrikeButton
    /// </summary>
    public Button _PWAirstrikeButton
    {
        get { return _pwAirstrikeButton; }
        set { _pwAirstrikeButton = value; }
    }

    /// <summary>
    /// Returns PWFatsButton
    /// </summary>
    public Button _PWFatsButton
    {
        get { return _pwFatsButton; }
        set { _pwFatsButton = value; }
    }

    /// <summary>
    /// Returns PWFreeExtraCatButton
    /// </summary>
    public Button _PWFreeExtraCatButton
    {
        get { return _pwFreeExtraCatButton; }
        set { _pwFreeExtraCatButton = value; }
    }

    /// <summary>
    /// Returns PWFreeAirstrikeButton
    /// </summary>
    public Button _PWFreeAirstrikeButton
    {
        get { return _pwFreeAirstrikeButton; }
        set { _pwFreeAirstrikeButton = value; }
    }

    /// <summary>
    /// Returns PWFreeFatsButton
    /// </summary>
    public Button _PWFreeFatsButton
    {
        get { return _pwFreeFatsButton; }
        set { _pwFreeFatsButton = value; }
    }

    #endregion

    #region getter/setters - String

    public bool getStoreOpen() { return _storeOpen; }

    #endregion

    #endregion

    #region KaGUI.UserGUI

    /// <summary>
    /// Because setOnSuccess and setOnFail clear the events first, any subscriber added to OnSuccess
    /// or OnFail before Start runs is dropped, and one meant to stay must be set after Start.
    /// </summary>
    void Start()
    {
        _pwExtraCatButton.setClick(new Button.ClickHandler(StoreExtraCatClick));
        _pwAirstrikeButton.setClick(new Button.ClickHandler(StoreAirstrikeClick));
        _pwFatsButton.setClick(new Button.ClickHandler(StoreFatsClick));
        _pwFreeExtraCatButton.setClick(new Button.ClickHandler(StoreFreeExtraCatClick));
        _pwFreeAirstrikeButton.setClick(new Button.ClickHandler(StoreFreeAirstrikeClick));
        _pwFreeFatsButton.setClick(new Button.ClickHandler(StoreFreeFatsClick));

        // ! Market Manager

        setOnSuccess(StoreTransactionSuccess);
        setOnFail(StoreTransactionFail);
    }

    void Update()
    {
    }

#endregion

    public void openStore()
    {
        _storeGUI.SetActive(true);
        _storeOpen = true;
    }

    public void closeStore()
    {
        _storeGUI.SetActive(false);
        _storeOpen = false;
    }

    /// <summary>
    /// Plays the button's clip only when it has an enabled audio source, then builds a transaction
    /// for the extra-cat ticket and hands it to Store.Instance.Buy; the other two paid handlers
    /// differ only in the ticket they look up.
    /// </summary>
    public void StoreExtraCatClick(Button button, Vector3 pointer)
    {
        // AudioHandler (Click)
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1);
        }

        Ticket newComer = StoreHelper.getExtraCatTicket();
        TransactionIAP transaction = new TransactionIAP(newComer, 15f, false);

        // Adding the events copies their current invocation lists, so a later setOnSuccess or
        // setOnFail does not change the callbacks of a transaction already sent.
        transaction.Success += this.OnSuccess;
        transaction.Fail += this.OnFail;

        Store.Instance.Buy(transaction);
    }

    public void StoreAirstrikeClick(Button button, Vector3 pointer)
    {
        // AudioHandler (Click)
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1);
        }

        Ticket newComer = StoreHelper.getAirstrikeTicket();
        TransactionIAP transaction = new TransactionIAP(newComer, 15f, false);

        transaction.Success += this.OnSuccess;
        transaction.Fail += this.OnFail;

        Store.Instance.Buy(transaction);
    }

    public void StoreFatsClick(Button button, Vector3 pointer)
    {
        // AudioHandler (Click)
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1);
        }

        Ticket newComer = StoreHelper.getFatsTicket();
        TransactionIAP transaction = new TransactionIAP(newComer, 15f, false);

        transaction.Success += OnSuccess;
        transaction.Fail += OnFail;

        Store.Instance.Buy(transaction);
    }

    /// <summary>
    /// Shows a rewarded ad tagged with the ExtraCat id; if BxAds has no instance the click only
    /// plays the sound. The other two free handlers repeat these steps with their own id and
    /// message.
    /// </summary>
    public void StoreFreeExtraCatClick(Button button, Vector3 pointer)
    {
        // AudioHandler (Click)
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1);
        }

        if(BxAds.GetInstance() != null)
        {
            // The reward callback is registered before the ad is requested, so it is already in
            // place when the ad runs.
            BxAds.GetInstance().setOnRewardedAdSuccess(RewardedAdSuccess);

            BxAds.GetInstance().OnShowRewardedAd((int) FreePwId.ExtraCat, "Congratulations!", "You just got 5 ExtraCat power-ups!");
        }
    }

    public void StoreFreeAirstrikeClick(Button button, Vector3 pointer)
    {
        // AudioHandler (Click)
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1);
        }

        if(BxAds.GetInstance() != null)
        {
            BxAds.GetInstance().setOnRewardedAdSuccess(RewardedAdSuccess);

            BxAds.GetInstance().OnShowRewardedAd((int) FreePwId.Airstrike, "Congratulations!", "You just got 5 Airstrike power-ups!");
        }
    }

    public void StoreFreeFatsClick(Button button, Vector3 pointer)
    {
        // AudioHandler (Click)
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1);
        }

        if(BxAds.GetInstance() != null)
        {
            BxAds.GetInstance().setOnRewardedAdSuccess(RewardedAdSuccess);

            BxAds.GetInstance().OnShowRewardedAd((int) FreePwId.Fats, "Congratulations!", "You just got 5 BiggerCat power-ups!");
        }
    }

    public void StoreTransactionSuccess(ITransaction transaction)
	{

	}

    public void StoreTransactionFail(ITransaction transaction)
    {

    }

    /// <summary>
    /// Maps the id back to a ticket: an id of 1 matches FreePwId.Airstrike and adds 5 airstrike
    /// power-ups, then saves. Each grant is skipped when Store.Instance is null.
    /// </summary>
    public void RewardedAdSuccess(int idReward)
    {
        if(idReward == (int) FreePwId.ExtraCat)
        {
            // get extra cat powerup
            if(Store.Instance != null)
            {
                Store.Instance.Give(StoreHelper.getExtraCatTicket(), 5);
                Store.Instance.Save();
            }
        }
        else if(idReward == (int) FreePwId.Airstrike)
        {
            // get airstrike powerup
            if(Store.Instance != null)
            {
                Store.Instance.Give(StoreHelper.getAirstrikeTicket(), 5);
                Store.Instance.Save();
            }
        }
        else if(idReward == (int) FreePwId.Fats)
        {
            // get fats powerup
            if(Store.Instance != null)
            {
                Store.Instance.Give(StoreHelper.getFatsTicket(), 5);
                Store.Instance.Save();
            }
        }

        // Runs after the grant and save, and also for an id that matches no branch, in which case
        // nothing was granted.
        if(OnRewardedAdSuccess != null)
        {
            OnRewardedAdSuccess(idReward);
        }
    }
}
