/*
 * Runs the world-selection menu. Start wires three buttons, and each click plays that button's own
 * clip through GameMain's sound manager. A StoreGUIHandler on the same GameObject drives the store
 * overlay; while the store is open, the sound button and the optional world scroll are disabled,
 * and closing the store re-enables them. Escape closes an open store first, and otherwise returns
 * to the main menu scene, the same as the back button.
 */
using UnityEngine;

public class MenuWorld : MonoBehaviour {

	[SerializeField] private Button m_buy;
	
	[SerializeField] private ButtonSwitch _soundButton;
	[SerializeField] private Button _backButton;
	
	[SerializeField] private InertialDrag _worldsScroll;
	private StoreGUIHandler _storeGUIHandler;

	void Start () {	
		m_buy.setClick(BuyClick);
		_soundButton.setClick (SoundClick);
		// The switch shows "on" when audio is not paused, so it matches the global AudioListener
		// state when the menu loads.
		_soundButton.toggleValue (!AudioListener.pause);
		_backButton.setClick (BackClick);

        // This may be null; BuyClick and Update check for that, so the menu works without a store.
        _storeGUIHandler = this.gameObject.GetComponent<StoreGUIHandler>();
	}

	private void BuyClick(Button button, Vector3 pointer) {
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
        }

        if (_storeGUIHandler != null)
        {
            toggleStore();
        }
    }
	
	private void SoundClick(Button button, Vector3 pointer) {
		_soundButton.DefaultClick (button, pointer);
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
        }

		// The pause is flipped after DefaultClick. toggleValue then re-reads the real flag, so the
		// switch always ends up matching AudioListener.pause.
		AudioListener.pause = !AudioListener.pause;
		_soundButton.toggleValue (!AudioListener.pause);
	}
	
	private void BackClick(Button button, Vector3 pointer) {
        if (button.audio != null && button.audio.enabled)
        {
            GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
        }
		
		gotoMainMenu ();
	}

	private void gotoMainMenu() {
		Application.LoadLevel("MenuMain");
	}

	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape)) 
        {
            // Escape backs out one level: an open store is closed instead of leaving the scene.
            if (_storeGUIHandler != null && _storeGUIHandler.getStoreOpen())
            {
                closeStore();
            } 
            else
            {
                gotoMainMenu();
            }
		}
	}

	/// <summary>
	/// Only BuyClick calls this, after it has checked that _storeGUIHandler is not null.
	/// </summary>
	private void toggleStore() 
    {
		if (_storeGUIHandler.getStoreOpen())
        {
			closeStore();
		} else 
        {
			openStore();
		}
	}

	private void openStore()
    {
		_storeGUIHandler.openStore ();
		_soundButton._Enabled = false;
		if (_worldsScroll != null)
        {
			_worldsScroll._Enabled = false;
		}
	}

	private void closeStore()
    {
		_storeGUIHandler.closeStore ();
		_soundButton._Enabled = true;
		if (_worldsScroll != null)
        {
			_worldsScroll._Enabled = true;
		}
	}
}
