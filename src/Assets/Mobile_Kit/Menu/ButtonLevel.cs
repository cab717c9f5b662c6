/*
 * Level-select button that creates a text child from TextPrefab in Awake and can add up to three
 * star children. It declares its own Unity message methods, which call the same virtual hooks as
 * Button.
 */
using UnityEngine;

public class ButtonLevel : Button {
	[SerializeField]
	private GameObject StarPrefab;
	
	[SerializeField]
	private GameObject TextPrefab;
	
	private GameObject[] _stars;
	
	private GameObject _text;
	
	void Awake () {
		Awake_Inherit();
	}
	
	void Update () {
		Update_Inherit();
	}
	
	void OnMouseDown()
	{
		OnMouseDown_Inherit();
	}
	
	void OnMouseDrag()
	{
		OnMouseDrag_Inherit();
	}
	
	void OnMouseUp()
	{
		OnMouseUp_Inherit();
	}
	
	/// <summary>
	/// Sets m_pressed directly instead of calling the base hook; _stars holds three slots that
	/// setStars fills later.
	/// </summary>
	protected override void Awake_Inherit () {
		this.m_pressed = false;
		
		_stars=new GameObject[3];
		_text = (GameObject)Instantiate(TextPrefab, this.transform.position, Quaternion.identity);
		
		_text.transform.parent=this.transform;
		Vector3 posText=Vector3.zero;
		posText.Set(0,0.1f,this.gameObject.transform.position.z);
		_text.gameObject.transform.localPosition = posText;
	}
	
	/// <summary>
	/// Same touch-end handling as Button, but skipped entirely while disabled.
	/// </summary>
	protected override void Update_Inherit () {
		if(!_enabled)
			return;
		
		foreach(Touch t in Input.touches)
		{
			if(t.phase==TouchPhase.Ended)
			{
				Vector3 mp=Vector3.zero;
				mp.x=t.position.x;
				mp.y=t.position.y;
				this.OnPointerUp(mp);
			}
		}
	}
	
	/// <summary>
	/// Each threshold adds one star at a fixed local x, all at y -0.84: nStars 2 places stars at
	/// -0.43 and -0.01. Values above 3 act as 3, and zero or less adds none. Each call instantiates
	/// new objects.
	/// </summary>
	public void setStars(int nStars)
	{
		if(nStars>0)
		{
			_stars[0] = (GameObject)Instantiate(StarPrefab, this.gameObject.transform.position, Quaternion.identity);
			_stars[0].gameObject.transform.parent=this.gameObject.transform;
			Vector3 pos0=Vector3.zero;
			pos0.Set(-0.43f,-0.84f,this.gameObject.transform.position.z);
			_stars[0].gameObject.transform.localPosition = pos0;
		}
		if(nStars>1)
		{
			_stars[1] = (GameObject)Instantiate(StarPrefab, this.gameObject.transform.position, Quaternion.identity);
			_stars[1].gameObject.transform.parent=this.gameObject.transform;
			Vector3 pos1=Vector3.zero;
			pos1.Set(-0.01f,-0.84f,this.gameObject.transform.position.z);
			_stars[1].gameObject.transform.localPosition = pos1;
		}
		if(nStars>2)
		{
			_stars[2] = (GameObject)Instantiate(StarPrefab, this.gameObject.transform.position, Quaternion.identity);
			_stars[2].gameObject.transform.parent=this.gameObject.transform;
			Vector3 pos2=Vector3.zero;
			pos2.Set(0.39f,-0.84f,this.gameObject.transform.position.z);
			_stars[2].gameObject.transform.localPosition = pos2;
		}
	}
	
	public void setText(string text)
	{
		// Needs Awake to have run and a TextMesh on the root of the TextPrefab instance.
		_text.GetComponent<TextMesh>().text=text;
	}
}
