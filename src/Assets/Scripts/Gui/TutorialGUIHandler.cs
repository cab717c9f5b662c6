using System;
using UnityEngine;

using Market;

/// <summary>
/// Shows one tutorial panel at a time. Each panel is a Button, and clicking it closes the tutorial
/// and forwards the click to OnCloseTutorial.
/// </summary>
public class TutorialGUIHandler : MonoBehaviour
{
    #region enums

    public enum TutorialType
    {
        Normal,
        Fat,
        Cluster,
        Kamikaze,
        Samurai,
        Zoom,
        GiftPowerupExtraCat,
        GiftPowerupAirstrike,
        GiftPowerupFat,
        PowerupExtraCat,
        PowerupAirstrike,
        PowerupFat
	}

	#endregion

    #region setter

    /// <summary>
    /// Clears any previous handler, so only the last one passed is kept.
    /// </summary>
    public void setOnCloseTutorial(Button.ClickHandler evt) { OnCloseTutorial = null; OnCloseTutorial += evt; }

    #endregion

    #region final&private properties

    [SerializeField]
    private GameObject _tutorialGUI;

    [SerializeField]
    private Button _normalButton;

    [SerializeField]
    private Button _fatButton;

    [SerializeField]
    private Button _clusterButton;

    [SerializeField]
    private Button _kamikazeButton;

    [SerializeField]
    private Button _samuraiButton;

    [SerializeField]
    private Button _zoomButton;

    [SerializeField]
    private Button _giftPowerupExtraCatButton;

    [SerializeField]
    private Button _giftPowerupAirstrikeButton;

    [SerializeField]
    private Button _giftPowerupFatButton;

    [SerializeField]
    private Button _powerupExtraCatButton;

    [SerializeField]
    private Button _powerupAirstrikeButton;

    [SerializeField]
    private Button _powerupFatButton;

    /// <summary>
    /// Inspector flags, each cleared once its tutorial is shown. The first six are not persisted,
    /// so they apply again whenever this component loads with them set. The gift and power-up ones
    /// are also gated by PlayerPrefs keys, so those show once per saved prefs.
    /// </summary>
    [SerializeField]
    private bool ShowsNormalCatTutorial;
    [SerializeField]
    private bool ShowsFatCatTutorial;
    [SerializeField]
    private bool ShowsClusterCatTutorial;
    [SerializeField]
    private bool ShowsKamikazeCatTutorial;
    [SerializeField]
    private bool ShowsSamuraiCatTutorial;
    [SerializeField]
    private bool ShowsZoomTutorial;
    [SerializeField]
    private bool ShowsGiftPowerupExtraCat;
    [SerializeField]
    private bool ShowsGiftPowerupAirstrike;
    [SerializeField]
    private bool ShowsGiftPowerupFat;
    [SerializeField]
    private bool ShowsPowerupExtraCatTutorial;
    [SerializeField]
    private bool ShowsPowerupAirstrikeTutorial;
    [SerializeField]
    private bool ShowsPowerupFatTutorial;

    /// <summary>
    /// Set by showTutorial and cleared by either closeTutorial overload. No other code here changes
    /// it.
    /// </summary>
    private bool _showingTutorial = false;
    private TutorialType _showedTutorial;

    private Button.ClickHandler OnCloseTutorial;

    #endregion

    #region getter/setters

    #region getter/setters - GameObject

    /// <summary>
    /// Returns TutorialGUI
    /// </summary>
    public GameObject _TutorialGUI
    {
        get { return _tutorialGUI; }
        set { _tutorialGUI = value; }
    }

    /// <summary>
    /// Returns NormalButton
    /// </summary>
    public Button _NormalButton
    {
        get { return _normalButton; }
        set { _normalButton = value; }
    }

    /// <summary>
    /// Returns FatButton
    /// </summary>
    public Button _FatButton
    {
        get { return _fatButton; }
        set { _fatButton = value; }
    }

    /// <summary>
    /// Returns ClusterButton
    /// </summary>
    public Button _ClusterButton
    {
        get { return _clusterButton; }
        set { _clusterButton = value; }
    }

    /// <summary>
    /// Returns KamikazeButton
    /// </summary>
    public Button _KamikazeButton
    {
        get { return _kamikazeButton; }
        set { _kamikazeButton = value; }
    }

    /// <summary>
    /// Returns SamuraiButton
    /// </summary>
    public Button _SamuraiButton
    {
        get { return _samuraiButton; }
        set { _samuraiButton = value; }
    }

    public Button.ClickHandler _OnCloseTutorial
    {
        get { return OnCloseTutorial; }
        set { OnCloseTutorial = value; }
    }

    public GameObject AirstrikePoint;
    public GameObject Pointer;

    #endregion

    #region getter/setters - String

    public bool getShowingTutorial() { return _showingTutorial; }

    public TutorialType getShowedTutorial() { return _showedTutorial; }

    /// <summary>
    /// showTutorial sets this when the panel's button is missing but a close handler exists. This
    /// class never clears it.
    /// </summary>
    public bool _ForceOnCloseTutorial
    {
        get { return _forceOnCloseTutorial; }
        set { _forceOnCloseTutorial = value; }
    }

    #endregion

    #endregion

    // Use this for initialization
    void Start()
    {
        // The first five buttons are required: here and in closeTutorial(Button, Vector3) they are
        // used without a null check. The remaining seven are optional.
        _normalButton.setClick(new Button.ClickHandler(this.closeTutorial));
        _fatButton.setClick(new Button.ClickHandler(this.closeTutorial));
        _clusterButton.setClick(new Button.ClickHandler(this.closeTutorial));
        _kamikazeButton.setClick(new Button.ClickHandler(this.closeTutorial));
        _samuraiButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_zoomButton != null)
            _zoomButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_giftPowerupExtraCatButton != null)
            _giftPowerupExtraCatButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_giftPowerupAirstrikeButton != null)
            _giftPowerupAirstrikeButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_giftPowerupFatButton != null)
            _giftPowerupFatButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_powerupExtraCatButton != null)
            _powerupExtraCatButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_powerupAirstrikeButton != null)
            _powerupAirstrikeButton.setClick(new Button.ClickHandler(this.closeTutorial));
        if(_powerupFatButton != null)
            _powerupFatButton.setClick(new Button.ClickHandler(this.closeTutorial));
    }

	/// <summary>
	/// Shows at most one tutorial per call, picking the first enabled one in this fixed order. The
	/// return value is _showingTutorial, so it is also true when an earlier tutorial is still open
	/// and nothing new was picked.
	/// </summary>
	public bool showNextTutorial()
    {
        if(ShowsNormalCatTutorial)
        {
            // User has not been to Standard Cat level yet. Show a tutorial on level Standard Cat.
            // Sets the value to false so that it cannot be shown again.
            showTutorial(TutorialType.Normal);

            ShowsNormalCatTutorial = false;
        }
        else if(ShowsFatCatTutorial)
        {
            // User has not been to Fat Cat level yet. Show a tutorial on level Fat Cat.
            // Sets the value to false so that it cannot be shown again.
            showTutorial(TutorialType.Fat);

            ShowsFatCatTutorial = false;
        }
        else if(ShowsClusterCatTutorial)
        {
            // User has not been to Cluster Cat level yet. Show a tutorial on level Cluster Cat.
            // Sets the value to false so that it cannot be shown again.
            showTutorial(TutorialType.Cluster);

            ShowsClusterCatTutorial = false;
        }
        else if(ShowsKamikazeCatTutorial)
        {
            // User has not been to Kamikaze Cat level yet. Show a tutorial on level Kamikaze Cat.
            // Sets the value to false so that it cannot be shown again.
            showTutorial(TutorialType.Kamikaze);

            ShowsKamikazeCatTutorial = false;
        }
        else if(ShowsSamuraiCatTutorial)
        {
            // User has not been to Samurai Cat level yet. Show a tutorial on level Samurai Cat.
            // Sets the value to false so that it cannot be shown again.
            showTutorial(TutorialType.Samurai);

            ShowsSamuraiCatTutorial = false;
        }
        else if(ShowsZoomTutorial)
        {
            // Samurai Cat Tutorial has been shown already. User has finished the game. Show a tutorial
            // about zooming. Sets the value to false so that it cannot be shown again.
            showTutorial(TutorialType.Zoom);

            ShowsZoomTutorial = false;
        }

        // check whether you got gift to extra cat powerup or not
        else if(ShowsGiftPowerupExtraCat && PlayerPrefs.GetInt("gift_powerup_extracat", 0) == 0)
        {
            showTutorial(TutorialType.GiftPowerupExtraCat);

            ShowsGiftPowerupExtraCat = false;
            PlayerPrefs.SetInt("gift_powerup_extracat", 1);

            //
            // give 4 extra cat power-up for free (display 5 but has 1 by default)
            if(Store.Instance != null)
            {
                Store.Instance.Give(StoreHelper.getExtraCatTicket(), 4);
                Store.Instance.Save();
            }
        }

        // check whether you got gift to airstrike powerup or not
        else if(ShowsGiftPowerupAirstrike && PlayerPrefs.GetInt("gift_powerup_airstrike", 0) == 0)
        {
            showTutorial(TutorialType.GiftPowerupAirstrike);

            ShowsGiftPowerupAirstrike = false;
            PlayerPrefs.SetInt("gift_powerup_airstrike", 1);

            //
            // give 4 airstrike power-up for free (display 5 but has 1 by default)
            if(Store.Instance != null)
            {
                Store.Instance.Give(StoreHelper.getAirstrikeTicket(), 4);
                Store.Instance.Save();
            }
        }

        // check whether you got gift to fat cat powerup or not
        else if(ShowsGiftPowerupFat && PlayerPrefs.GetInt("gift_powerup_fat", 0) == 0)
        {
            showTutorial(TutorialType.GiftPowerupFat);

            ShowsGiftPowerupFat = false;
            PlayerPrefs.SetInt("gift_powerup_fat", 1);

            //
            // give 4 fat cat power-up for free (display 5 but has 1 by default)
            if(Store.Instance != null)
            {
                Store.Instance.Give(StoreHelper.getFatsTicket(), 4);
                Store.Instance.Save();
            }
        }

        // check whether you already have tutorial about extra cat powerup or not
        else if(ShowsPowerupExtraCatTutorial && PlayerPrefs.GetInt("tutorial_powerup_extracat", 0) == 0)
        {
            showTutorial(TutorialType.PowerupExtraCat);

            ShowsPowerupExtraCatTutorial = false;
            PlayerPrefs.SetInt("tutorial_powerup_extracat", 1);
        }

        // check whether you already have tutorial about airstrike powerup or not
        else if(ShowsPowerupAirstrikeTutorial && PlayerPrefs.GetInt("tutorial_powerup_airstrike", 0) == 0)
        {
            showTutorial(TutorialType.PowerupAirstrike);

            ShowsPowerupAirstrikeTutorial = false;
            PlayerPrefs.SetInt("tutorial_powerup_airstrike", 1);
        }

        // check whether you already have tutorial about fat cat powerup or not
        else if(ShowsPowerupFatTutorial && PlayerPrefs.GetInt("tutorial_powerup_fat", 0) == 0)
        {
            showTutorial(TutorialType.PowerupFat);

            ShowsPowerupFatTutorial = false;
            PlayerPrefs.SetInt("tutorial_powerup_fat", 1);
        }

        return _showingTutorial;
    }

    /// <summary>
    /// Marks the tutorial as showing even when its button is missing. In that case nothing is
    /// displayed, and _forceOnCloseTutorial is raised only if a close handler is set.
    /// _showingTutorial stays true until a closeTutorial call.
    /// </summary>
    public void showTutorial(TutorialType tutorialType)
    {
        _showingTutorial = true;
        _showedTutorial = tutorialType;

        switch(tutorialType)
        {
            case TutorialType.Normal:
                if(_normalButton != null)
                    _normalButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.Fat:
                if(_fatButton != null)
                    _fatButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.Cluster:
                if(_clusterButton != null)
                    _clusterButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.Kamikaze:
                if(_kamikazeButton != null)
                    _kamikazeButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.Samurai:
                if(_samuraiButton != null)
                    _samuraiButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.Zoom:
                if(_zoomButton != null)
                    _zoomButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.GiftPowerupExtraCat:
                if(_giftPowerupExtraCatButton != null)
                    _giftPowerupExtraCatButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.GiftPowerupAirstrike:
                if(_giftPowerupAirstrikeButton != null)
                    _giftPowerupAirstrikeButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.GiftPowerupFat:
                if(_giftPowerupFatButton != null)
                    _giftPowerupFatButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.PowerupExtraCat:
                if(_powerupExtraCatButton != null)
                    _powerupExtraCatButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.PowerupAirstrike:
                if(_powerupAirstrikeButton != null)
                    _powerupAirstrikeButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            case TutorialType.PowerupFat:
                if(_powerupFatButton != null)
                    _powerupFatButton.gameObject.SetActive(true);
                else if(OnCloseTutorial != null) _forceOnCloseTutorial = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides no panels; it only clears the flag. The handler receives a null button and
    /// Vector3.zero, so handlers must accept a null button.
    /// </summary>
    public void closeTutorial()
    {
        _showingTutorial = false;

        if(OnCloseTutorial != null)
        {
            OnCloseTutorial(null, Vector3.zero);
        }
    }

    bool _forceOnCloseTutorial;

    /// <summary>
    /// Hides every panel, not just the one shown, so it is safe to call whichever tutorial is open.
    /// </summary>
    public void closeTutorial(Button button, Vector3 pointer)
    {
        _showingTutorial = false;

        _normalButton.gameObject.SetActive(false);
        _fatButton.gameObject.SetActive(false);
        _clusterButton.gameObject.SetActive(false);
        _kamikazeButton.gameObject.SetActive(false);
        _samuraiButton.gameObject.SetActive(false);

        if(_zoomButton != null)
            _zoomButton.gameObject.SetActive(false);

        if(_giftPowerupExtraCatButton != null)
            _giftPowerupExtraCatButton.gameObject.SetActive(false);

        if(_giftPowerupAirstrikeButton != null)
            _giftPowerupAirstrikeButton.gameObject.SetActive(false);

        if(_giftPowerupFatButton != null)
            _giftPowerupFatButton.gameObject.SetActive(false);

        if(_powerupExtraCatButton != null)
            _powerupExtraCatButton.gameObject.SetActive(false);

        if(_powerupAirstrikeButton != null)
            _powerupAirstrikeButton.gameObject.SetActive(false);

        if(_powerupFatButton != null)
            _powerupFatButton.gameObject.SetActive(false);

        // Called after the panels are hidden, so the handler sees the tutorial already closed.
        if(OnCloseTutorial != null)
        {
            OnCloseTutorial(button, pointer);
        }
    }
}
