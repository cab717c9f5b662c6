/*
 * Pause menu: resume, levels and retry are passed on to InGameGUI, and buy opens the scene's
 * StoreGUIHandler.
 */
using UnityEngine;

public class MenuPause : MonoBehaviour {

	[SerializeField]
    private Button m_play;
	
	[SerializeField]
	private Button m_buy;
	
	[SerializeField]
    private Button m_levels;
	
	[SerializeField]
	private Button m_retry;
	
	void Start()
    {
        m_play.Click   += PlayClick;
        m_buy.Click   += BuyClick;
        m_levels.Click   += LevelsClick;
        m_retry.Click   += RetryClick;
    }

    void PlayClick(Button button, Vector3 pointer)
    {
        InGameGUI.Instance.onBack();
    }

    /// <summary>
    /// The store handler is looked up in the scene on every click instead of being kept in a field.
    /// </summary>
    void BuyClick(Button button, Vector3 pointer)
    {
        ((StoreGUIHandler)FindObjectOfType(typeof(StoreGUIHandler))).openStore();
    }
    
    void LevelsClick(Button button, Vector3 pointer)
    {
        InGameGUI.Instance.gotoLevels();
    }
	
	void RetryClick(Button button, Vector3 pointer)
    {
        InGameGUI.Instance.retryLevel();
    }
	
	void Update()
	{
		
	}
}
