/*
 * Lets the player drag a horizontal strip of four world pages by touch and then settles it on one
 * page. Update sends each touch to touchDown, touchMove or touchUp, which move the transform
 * directly. On release, touchUp picks a target page and sets _centerCurrentPage. A later Update
 * uses that flag to place the strip at x = -page * _spaceBetweenPages, either at once or through
 * iTween. A touch down sets _stopITween, so the next Update halts any running tween first.
 * _dragging blocks the world buttons' clicks while a swipe is past the threshold, and it is
 * cleared one frame after release.
 */
using UnityEngine;
using System.Collections;

public class InertialDrag : MonoBehaviour {
	/// <summary>
	/// No means no centering is pending, Yes snaps to the page at once, and WithITween animates the
	/// move.
	/// </summary>
	public enum CenterCurrentPage{No, Yes, WithITween};
		
	//Drag Stuff
	private Vector3 _initialPosition;
	private Vector3 _startScreenPoint;
	private Vector3 _offset;
	private Vector3 _currentScreenPoint;
	private Vector3 _currentPosition;
	private int _currentPage = 0;
	private bool _dragging;
	/// <summary>
	/// Set by touchDown and consumed by the next Update, which stops any tween still moving the
	/// strip.
	/// </summary>
	private bool _stopITween;
	private CenterCurrentPage _centerCurrentPage;
	//End	
	
	//Buttons
	[SerializeField]
	private Button m_world1;
	[SerializeField]
	private Button m_world2;
	[SerializeField]
	private Button m_world3;
	[SerializeField]
	private Button m_world4;
	//End
	
	[SerializeField] protected bool _withLimits;
	[SerializeField] private float _spaceBetweenPages = 1;
	[SerializeField] private float _dragThreshold = 10;
	
	[SerializeField] protected bool _withDrag = true;
	[SerializeField] protected bool _enabled = true;
	
	/// <summary>
	/// Only a real change is passed on, and it goes to all four world buttons.
	/// </summary>
	public bool _Enabled
	{
		get 
		{
			return _enabled;
		}
		set
		{
			if(value && !_enabled || !value && _enabled)
			{
				_enabled = value;
				m_world1._Enabled = _enabled;
				m_world2._Enabled = _enabled;
				m_world3._Enabled = _enabled;
				m_world4._Enabled = _enabled;
			}
		}
	}
	
	void Start () 
	{
		m_world1.Click += World1Click;
		m_world2.Click += World2Click;
		m_world3.Click += World3Click;
		m_world4.Click += World4Click;
		
		// The selected world is 1-based and pages are 0-based. Setting Yes places the strip on
		// that page at the first Update, with no animation.
		_currentPage = GameMain.Instance.getSelectedWorld() - 1;
		_centerCurrentPage = CenterCurrentPage.Yes;
	}
	
	void Update () 
	{
		#region Input Touch
		if (_enabled && _withDrag)
		{
			//iPhone
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					touchDown(touch.position);
				}
				if (touch.phase == TouchPhase.Moved)
				{
					touchMove(touch.position);
				}
				
				if(touch.phase == TouchPhase.Ended)
				{
					touchUp(touch.position);
				}
			}
		}
		#endregion
		
		// Stopping takes priority. If both flags are set, centering waits for a later Update.
		if(_stopITween)
		{
			iTween.Stop(gameObject); 
			_stopITween = false;	
		}
		else if(_centerCurrentPage != CenterCurrentPage.No)
		{
			centerCurrentPage(_centerCurrentPage);
			_centerCurrentPage = CenterCurrentPage.No;
		}
	}

	#region TouchFunctions	
	void touchDown(Vector3 position)
	{
		_stopITween = true;
		
		_initialPosition = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		
		// Only the touch x is used. y is the strip's world y, and z is the strip's screen depth,
		// so ScreenToWorldPoint lands on the strip's plane.
		_startScreenPoint = new Vector3(position.x, transform.position.y, _initialPosition.z);
		_currentScreenPoint = _startScreenPoint;
		
		_currentPosition = Camera.main.ScreenToWorldPoint(_startScreenPoint);
		// The offset keeps the point that was grabbed under the finger while the strip moves.
		_offset = transform.position - _currentPosition;
	}
		
	void touchMove(Vector3 position)
	{
		_currentScreenPoint = new Vector3(position.x, transform.position.y, _initialPosition.z);
		_currentPosition = Camera.main.ScreenToWorldPoint(_currentScreenPoint) + _offset;
		_currentPosition.y = transform.position.y;
		_currentPosition.z = transform.position.z;
		
		// Keeps x between 0 and -3 * spacing, which covers four pages. With spacing 1, x is
		// clamped to [-3, 0].
		if(_withLimits)
		{
			if(_currentPosition.x > 0)
			{
				_currentPosition.x = 0;
			}
			else if(_currentPosition.x < -_spaceBetweenPages * 3) 
			{
				_currentPosition.x = -_spaceBetweenPages * 3;
			}
		}
		
		transform.position = _currentPosition;
		if (!_dragging && overThreshold())
		{
			_dragging = true;
		}	
	}
		
	void touchUp(Vector3 position)
	{
		if(overThreshold())
		{
			// Converts the start point back to world space and compares absolute x values. With
			// spacing 1, a start at -1 and an end at -1.1 give 0.1 (< 0.2, so it recenters), an
			// end at -1.6 gives 0.6 (so the swipe direction decides), and an end at -2.6 gives 1.6
			// (>= 1.5, so it takes the nearest page).
			float posDif = Mathf.Abs(Camera.main.ScreenToWorldPoint(_initialPosition).x) - Mathf.Abs(transform.position.x);
			posDif = Mathf.Abs(posDif);
			
			if(posDif < _spaceBetweenPages * 1.5f)
			{	
				if(posDif < _spaceBetweenPages * 0.2f)
				{
					//Center Current Page
					calcCurrentPage();
					_centerCurrentPage = CenterCurrentPage.WithITween;
				}
				else if(_startScreenPoint.x > _currentScreenPoint.x)
				{
					//Right
					gotoNextPage();
				}
				else
				{
					//Left
					gotoPreviousPage();
				}
			}
			else
			{
				//Center Current Page
				calcCurrentPage();
				_centerCurrentPage = CenterCurrentPage.WithITween;	
			}
			StartCoroutine(YieldDraggingEnd());
		}
		else
		{
			// A release under the threshold counts as a tap, and the strip snaps back to the
			// current page without animation.
			_dragging = false;
			_centerCurrentPage = CenterCurrentPage.Yes;
		}
	}
	
	#endregion
	
	void World1Click(Button button, Vector3 pointer)
	{
		// A click that comes at the end of a drag does not open a world.
		if(_dragging){return;}
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
		GameMain.Instance.gotoWorld(1);
	}
	
	void World2Click(Button button, Vector3 pointer)
	{
		if(_dragging){return;}
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
		GameMain.Instance.gotoWorld(2);
	}
	
	void World3Click(Button button, Vector3 pointer)
	{
		if(_dragging){return;}
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
		GameMain.Instance.gotoWorld(3);
	}
	
	void World4Click(Button button, Vector3 pointer)
	{
		if(_dragging){return;}
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
		GameMain.Instance.gotoWorld(4);
	}
		
	//Drag and Go to Next/Previous Page	
	private bool overThreshold()
	{
		// The drag distance is measured in screen pixels, and only along x.
		float dif = _startScreenPoint.x - _currentScreenPoint.x;
		dif = Mathf.Abs(dif);
		
		return dif > _dragThreshold;
	}
	
	IEnumerator YieldDraggingEnd()
	{
		// Waits one frame before clearing _dragging, so clicks raised later in the releasing frame
		// are still ignored.
		yield return null;
		_dragging = false;
	}
	
	private void calcCurrentPage()
	{
		// Rounds the strip's x to the nearest page. With spacing 1, x = -1.4 gives |-1.9| = 1.9,
		// which truncates to 1, and x = -0.4 gives 0.9, which truncates to 0.
		_currentPage = (int)(Mathf.Abs(transform.position.x - _spaceBetweenPages / 2)/_spaceBetweenPages);
		
		if(_currentPage < 0)
		{
			_currentPage = 0;
		}
		else if(_currentPage > 3)
		{
			_currentPage = 3;	
		}
	}
	
	private void gotoNextPage()
	{
		// Clamped to the last page (3), and the strip animates there.
		_currentPage++;
		if(_currentPage > 3){_currentPage = 3;}
		_centerCurrentPage = CenterCurrentPage.WithITween;
	}
	
	private void gotoPreviousPage()
	{
		_currentPage--;
		if(_currentPage < 0){_currentPage = 0;}
		_centerCurrentPage = CenterCurrentPage.WithITween;
	}
	
	private void centerCurrentPage(CenterCurrentPage centerCurrentPage)
	{
		// The target keeps y and z and sets x to -page * spacing, so page 2 with spacing 1 moves
		// to x = -2.
		Vector3 DefaultX = new Vector3(_currentPage * -_spaceBetweenPages, transform.position.y, transform.position.z);
		
		if(centerCurrentPage == CenterCurrentPage.WithITween)
		{
			iTween.MoveTo(gameObject,iTween.Hash("position",DefaultX,"easetype",iTween.EaseType.easeOutExpo,"speed",3f));
		}
		else
		{
			gameObject.transform.position = DefaultX;
		}
	}	
}
