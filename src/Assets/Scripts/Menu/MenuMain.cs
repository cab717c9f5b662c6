/*
 * Main menu that wires the play, buy and sound buttons and handles Escape and the ad-exit
 * callback. Play loads the world menu. Buy toggles the StoreGUIHandler on this object, and the
 * play and sound buttons stay disabled while the store is open. Escape closes an open store;
 * otherwise BxAds runs its exit flow, and its exit callback quits the app.
 */
using UnityEngine;

public class MenuMain : MonoBehaviour , IBXListener{
	
	[SerializeField]
	private  Button m_play;
	
	[SerializeField]
	private  Button m_buy;
	
	[SerializeField]
	private ButtonSwitch _soundButton;
	
	StoreGUIHandler _storeGUIHandler;
	
	void Start()
	{
		m_play.setClick(PlayClick);
		m_buy.setClick(BuyClick);
		_soundButton.setClick(SoundClick);
		// The button shows "on" when audio is not paused.
		_soundButton.toggleValue(!AudioListener.pause);
		
		_storeGUIHandler = gameObject.GetComponent<StoreGUIHandler>();
		
		// Registers this menu for the ad callbacks below.
		BxAds.GetInstance().AddListener(this);
	}
	
	void PlayClick(Button button,  Vector3 pointer)
	{
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
    	Application.LoadLevel("MenuWorlds");	
	}

	void BuyClick(Button button, Vector3 pointer)
	{
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
		
		// Buy does nothing when this object has no StoreGUIHandler.
		if(_storeGUIHandler != null){ 
			toggleStore();
		}
	}
	
	void SoundClick(Button button,  Vector3 pointer)
	{
		_soundButton.DefaultClick(button, pointer);
		
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
	
		// Flips the global audio pause, then makes the button match the new state.
		AudioListener.pause = ! AudioListener.pause;
		_soundButton.toggleValue(!AudioListener.pause);
	}
	
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if(_storeGUIHandler != null && _storeGUIHandler.getStoreOpen()){
				closeStore();
			}else{
				BxAds.GetInstance().OnExitGame();
			}
		}
	}
	
	public void onAdLoadClosed(){}
	
	public void onAdWinClosed(){}
	
	public void onAdLoseClosed(){}
	
	/// <summary>
	/// Quitting happens only after the exit ad closes.
	/// </summary>
	public void onAdExitClosed(){
		Application.Quit();
	}
	
	void toggleStore(){
		if (_storeGUIHandler.getStoreOpen()) {
			closeStore();
		} else {
			openStore();
		}
	}
	
	void openStore()
	{
		_storeGUIHandler.openStore();
		_soundButton._Enabled = false;
		m_play._Enabled = false;
	}
	
	void closeStore()
	{
		_storeGUIHandler.closeStore();
		_soundButton._Enabled = true;
		m_play._Enabled = true;
	}
}
