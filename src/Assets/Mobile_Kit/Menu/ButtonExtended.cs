/*
 * Button that shows m_normal when idle and m_pressedd while pressed or dragged, swapping them
 * after the base hook runs. The hooks do nothing while disabled, so the visuals keep their last
 * state.
 */
using UnityEngine;

public class ButtonExtended : Button {
	[SerializeField]
	protected GameObject m_normal;

	[SerializeField]
	protected GameObject m_pressedd;

	public GameObject _Normal
	{
		get{ return m_normal;}
		set{ m_normal=value;}
	}

	public GameObject _Pressedd
	{
		get{ return m_pressedd;}
		set{ m_pressedd=value;}
	}
	
	protected override void Awake_Inherit () {
		base.Awake_Inherit();

		this.m_normal.SetActive(true);
		this.m_pressedd.SetActive(false);	
	}
	
	protected override void OnMouseDown_Inherit () {
		if(!_enabled)
			return;

		base.OnMouseDown_Inherit();
		this.m_normal.SetActive(false);
		this.m_pressedd.SetActive(true);
	}
	
	protected override void OnMouseDrag_Inherit () {
		if(!_enabled)
			return;

		base.OnMouseDrag_Inherit();
		this.m_normal.SetActive(false);
		this.m_pressedd.SetActive(true);
	}
	
	protected override void OnMouseUp_Inherit () {
		if(!_enabled)
			return;

		base.OnMouseUp_Inherit();
		this.m_normal.SetActive(true);
		this.m_pressedd.SetActive(false);
	}
	
	/// <summary>
	/// A touch ending anywhere on screen restores the normal visual, matching the base class
	/// clearing m_pressed.
	/// </summary>
	protected override void OnPointerUp (Vector3 position) {
		if(!_enabled)
			return;

		base.OnPointerUp(position);
		this.m_normal.SetActive(true);
		this.m_pressedd.SetActive(false);
	}
}
