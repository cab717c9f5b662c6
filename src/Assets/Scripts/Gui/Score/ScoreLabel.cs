/*
 * Floating score text that drifts up 1.5 units over _dtToEliminate seconds, fades out, and then
 * destroys its GameObject. Setting _Score rewrites the TextMesh immediately.
 */
using UnityEngine;

public class ScoreLabel : MonoBehaviour {

	[SerializeField]
	private TextMesh _text;
	[SerializeField]
	private float _dtToEliminate;
	private int _score;
	public int _Score
	{
		get { return _score; }
		set { 
			_score = value; 
			_text.text = string.Empty+_score;
		}
	}

	void Start () 
	{
		_text.text = string.Empty+_score;
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(0,1.5f,0), "time", _dtToEliminate, "easetype", iTween.EaseType.easeOutSine));
		// The fade waits 0.5 s and then lasts the rest of the lifetime, so it ends together with
		// the move. This requires _dtToEliminate to be at least 0.5.
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", _dtToEliminate-.5f, "easetype", iTween.EaseType.linear, "delay", .5f));
		Invoke("Finished", _dtToEliminate);
	}

	void Update () 
	{
	}

	void Finished () 
	{
		Destroy(gameObject);
	}
}
