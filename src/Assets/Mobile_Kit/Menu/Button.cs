/*
 * Base clickable object: Unity's mouse messages are forwarded to protected virtual hooks that
 * subclasses override. These raise ClickDown on press, ClickMove while dragging and Click on
 * release, each with a pointer from CalculatePointer. m_pressed links the steps: it is set on
 * press, required for move and click, and cleared on release or when any touch ends. While
 * _enabled is false the hooks return early and leave m_pressed as it was.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Button : MonoBehaviour {
	public event ClickHandler Click;
	public event ClickHandler ClickDown;
	public event ClickHandler ClickMove;
	
	public delegate void ClickHandler(Button button, Vector3 pointer);
	
	protected bool m_pressed;
	
	[SerializeField]
	protected bool _enabled=true;

	public bool _Enabled
	{
		get{ return _enabled;}
		set{ _enabled=value;}
	}

	// Use this for initialization
	void Awake () {
		Awake_Inherit();
	}
	
	// Use this for initialization
	void Start () {
		Start_Inherit();
	}
	
	// Update is called once per frame
	void Update () {
		Update_Inherit();
	}

	/// <summary>
	/// Replaces every existing subscriber with evt, so passing null leaves the event empty.
	/// </summary>
	public void setClickDown(ClickHandler evt)
	{
		this.ClickDown=null;
		this.ClickDown+=evt;
	}

	public void setClickMove(ClickHandler evt)
	{
		this.ClickMove=null;
		this.ClickMove+=evt;
	}

	public void setClick(ClickHandler evt)
	{
		this.Click=null; 
		this.Click+=evt;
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

	protected virtual void Awake_Inherit () {
		this.m_pressed = false;
	}
	
	protected virtual void Start_Inherit () {}
	
	protected virtual void Update_Inherit () {
		// Any touch ending anywhere on screen clears the pressed state, not just a touch over this
		// object.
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
	
	protected virtual void OnMouseDown_Inherit () {
		if(!_enabled)
			return;

		this.m_pressed = true;
		
		Vector3 position = this.CalculatePointer();
		
		if (this.ClickDown != null)
		{
			this.ClickDown(this, position);
		}
	}
	
	protected virtual void OnMouseDrag_Inherit () {
		if(!_enabled)
			return;

		if (this.m_pressed)
		{
			Vector3 position = this.CalculatePointer();
			
			if (this.ClickMove != null)
			{
				this.ClickMove(this, position);
			}
		}
	}
	
	protected virtual void OnMouseUp_Inherit () {
		if(!_enabled)
			return;

		if (this.m_pressed)
		{
			Vector3 position = this.CalculatePointer();
			
			if (this.Click != null)
			{
				this.Click(this, position);
			}
		}
		
		this.m_pressed = false;
	}
	
	protected virtual void OnPointerUp(Vector3 position) {
		if(!_enabled)
			return;

		this.m_pressed = false;
	}
	
	/// <summary>
	/// Returns the screen position of the touch nearest the button's x,y, and later touches win
	/// ties through &lt;=. z stays 0, and with no touches the result is Vector3.zero.
	/// </summary>
	protected virtual Vector3 CalculatePointer() {
		Vector3 cl = Vector3.zero;
		float lastD = float.MaxValue;
		foreach(Touch t in Input.touches)
		{
			Vector2 mP=Vector2.zero;
			mP.x=this.transform.position.x;
			mP.y=this.transform.position.y;

			Vector2 tPos=t.position-mP;
			float distance=tPos.magnitude;
			if(distance<=lastD)
			{
				cl.x=t.position.x;
				cl.y=t.position.y;
				lastD=distance;
			}
		}
		return cl;
	}
}
