using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float _updateInterval = 0.5f;
	float _accum = 0; // FPS accumulated over the interval
	int _frames = 0; // Frames drawn over the interval
	float _timeLeft; // Left time for current interval

	void Awake()
	{
		// The counter persists across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		if (guiText == null) {
			print("FPSDisplay needs a GUIText component!");
			enabled = false;
			return;
		}
		_timeLeft = _updateInterval;
	}
	
	void Update()
	{
		_timeLeft -= Time.deltaTime;
		// Adds each frame's rate: at timeScale 1 with 0.02 s frames each adds 50, averaging 50. At
		// timeScale 0 frames add 0.
		_accum += Time.timeScale/Time.deltaTime;
		++_frames;
		
		// Interval ended - update GUI text and start new interval
		if ( _timeLeft <= 0.0 ) {
			// display two fractional digits (f2 format)
			float fps = _accum/_frames;
			guiText.text = System.String.Format("FPS: {0:F2}",fps);
			
			_timeLeft = _updateInterval;
			_accum = 0.0f;
			_frames = 0;
		}
	}
}
