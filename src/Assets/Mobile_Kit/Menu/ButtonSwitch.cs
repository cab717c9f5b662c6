/*
 * Two-state switch with four visuals, on and off in both normal and pressed form; refreshSprite
 * shows the one matching m_pressed and _switchValue. The press state is set both by the overridden
 * mouse hooks and by the default handlers installed in Awake. _switchValue changes only through
 * toggleValue or the property.
 */
using UnityEngine;

public class ButtonSwitch : ButtonExtended {
	[SerializeField]
	protected GameObject _normalOff;
	
	[SerializeField]
	protected GameObject _presseddOff;

	[SerializeField]
	private bool _switchValue=true;

	public bool _SwitchValue
	{
		get{return _switchValue;}
		// Does not refresh the visuals; use toggleValue to change the value and redraw.
		set{if(_switchValue!=value){_switchValue=value;}}
	}


	protected override void Awake_Inherit () {
		base.Awake_Inherit();
		// Base Awake shows m_normal whatever the value, so this redraws to match _switchValue.
		this.toggleButton(false);
		setClickDown(DefaultClickDown);
		setClickMove(DefaultClickMove);
		setClick(DefaultClick);
	}
	
	protected override void OnMouseDown_Inherit () {
		if(!_enabled)
			return;
		
		base.OnMouseDown_Inherit();
		toggleButton(true);
	}
	
	protected override void OnMouseDrag_Inherit () {
		if(!_enabled)
			return;
		
		base.OnMouseDrag_Inherit();
		toggleButton(true);
	}
	
	protected override void OnMouseUp_Inherit () {
		if(!_enabled)
			return;
		
		base.OnMouseUp_Inherit();
		toggleButton(false);
	}
	
	protected override void OnPointerUp (Vector3 position) {
		if(!_enabled)
			return;

		base.OnPointerUp(position);
		refreshSprite();
	}

	public void DefaultClickDown(Button button, Vector3 pointer)
	{
		this.toggleButton(true);
	}
	
	public void DefaultClickMove(Button button, Vector3 pointer)
	{}
	
	public void DefaultClick(Button button, Vector3 pointer)
	{
		this.toggleButton(false);
	}

	public void toggleValue()
	{
		toggleValue(!_switchValue);
	}
	
	public void toggleValue(bool value)
	{
		_switchValue=value;
		refreshSprite();
	}

	public void toggleButton()
	{
		toggleButton(!m_pressed);
	}
	
	public void toggleButton(bool value)
	{
		this.m_pressed = value;
		refreshSprite();
	}
	
	public void refreshSprite()
	{
		// Hiding all four first leaves exactly one visible after the branch.
		m_normal.gameObject.SetActive(false);
		_normalOff.gameObject.SetActive(false);
		m_pressedd.gameObject.SetActive(false);
		_presseddOff.gameObject.SetActive(false);

		if(m_pressed)
		{
			if(_switchValue)
			{
				m_pressedd.gameObject.SetActive(true);
			}
			else
			{
				_presseddOff.gameObject.SetActive(true);
			}
		}
		else
		{
			if(_switchValue)
			{
				m_normal.gameObject.SetActive(true);
			}
			else
			{
				_normalOff.gameObject.SetActive(true);
			}
		}
	}

}
