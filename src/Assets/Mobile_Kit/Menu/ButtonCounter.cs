/*
 * Button that swaps between a normal and a pressed sprite and shows a number badge, which Awake
 * instantiates from CounterPrefab as a child. Awake replaces all click handlers with defaults that
 * press on down and release on click. Pressing hides the badge, and releasing shows it again when
 * Number is above zero.
 */
using UnityEngine;

public class ButtonCounter : Button {
	[SerializeField]
	protected SpriteRenderer NormalPrefab;
	
	[SerializeField]
	protected SpriteRenderer PressedPrefab;
	
	[SerializeField]
	private GameObject CounterPrefab;
	
	private GameObject _counter;
	
	/// <summary>
	/// Starts at 1, so the badge is visible after Awake's toggleButton(false).
	/// </summary>
	private int _number=1;

	public int Number
	{
		get{ return _number;}
		set{ 
			if(_number!=value)
			{
				_number=value;
				setText(value.ToString());
			}
		}
	}
	
	protected override void Awake_Inherit () {
		base.Awake_Inherit();
		_counter = (GameObject)Instantiate(CounterPrefab, this.transform.position, Quaternion.identity);
		
		_counter.transform.parent=this.transform;
		Vector3 posCounter=Vector3.zero;
		// Local offset is (0.3, -0.3); z is the button's world z minus 5, used as a local value.
		posCounter.Set(0.3f,-0.3f,this.gameObject.transform.position.z-5);
		_counter.gameObject.transform.localPosition = posCounter;
		
		this.toggleButton(false);
		setClickDown(DefaultClickDown);
		setClickMove(DefaultClickMove);
		setClick(DefaultClick);
	}
	
	void DefaultClickDown(Button button, Vector3 pointer)
	{
		this.toggleButton(true);
	}
	
	void DefaultClickMove(Button button, Vector3 pointer)
	{}
	
	void DefaultClick(Button button, Vector3 pointer)
	{
		this.toggleButton(false);
	}
	
	/// <summary>
	/// Visibility comes from Number and m_pressed, not from text. The text is written only when the
	/// badge and the button are both active in the hierarchy, and SetActive rewrites it when the
	/// button is shown again.
	/// </summary>
	public void setText(string text)
	{
		if(this.Number<=0)
		{
			_counter.SetActive(false);
		}
		else
		{
			_counter.SetActive(true);
		}
		
		if(this.m_pressed)
		{
			_counter.SetActive(false);
		}
		
		if(_counter.activeInHierarchy && this.gameObject.activeInHierarchy){
			TextMesh numText=_counter.GetComponentInChildren<TextMesh>();
			numText.text=text;
		}
	}
	
	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
		if(active && _counter.activeInHierarchy)
		{
			TextMesh numText=_counter.GetComponentInChildren<TextMesh>();
			numText.text=_number.ToString();
		}
	}
	
	public void toggleButton()
	{ 
		toggleButton(!m_pressed);
	}
	
	public void toggleButton(bool value)
	{
		this.m_pressed = value;
		if (this.m_pressed)
		{
			NormalPrefab.gameObject.SetActive(false);
			PressedPrefab.gameObject.SetActive(true);
			_counter.SetActive(false);
		}
		else
		{
			PressedPrefab.gameObject.SetActive(false);
			NormalPrefab.gameObject.SetActive(true);
			if(Number>0)
			{
				_counter.SetActive(true);
				setText(_number.ToString());
			}
		}
	}
}
