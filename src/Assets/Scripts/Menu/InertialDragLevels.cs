/*
 * Builds the level-select grid for the selected world and lets the player page through it by
 * dragging or with the next/previous buttons. Start wires the buttons, allocates fixed-size arrays
 * and calls CreateLevelGrid. That method creates one prefab per grid slot as a child of this
 * object and hooks unlocked levels to ButtonClick. Touches follow the same down/move/up path as
 * the world strip, but with no limits, and any swipe past the threshold moves exactly one page.
 * Page changes set _centerCurrentPage, which a later Update turns into an iTween move unless a
 * touch down has set _stopITween first.
 */
using UnityEngine;
using System.Collections;

public class InertialDragLevels : MonoBehaviour 
{
	//Drag and center
	private Vector3 InitialPosition;
	private Vector3 StartScreenPoint;
	private Vector3 Offset;
	private Vector3 CurScreenPoint;
	private Vector3 CurPosition;
	/// <summary>
	/// Set on a page button's ClickDown and cleared on its Click. While either is true, touch
	/// dragging is off, so pressing the button does not also drag the grid.
	/// </summary>
	private bool PressRight;
	private bool PressLeft;
	
	[SerializeField] int Pages = 1;
	[SerializeField] float SpaceBetweenPages = 7;
	
	/// <summary>
	/// The grid size per page, MaxLevelsX_PerPage * MaxLevelsY_PerPage. These are floats, but they
	/// serve as loop bounds and are cast to int for the page-edge indices.
	/// </summary>
	[SerializeField] float MaxLevelsX_PerPage = 6;
	[SerializeField] float MaxLevelsY_PerPage = 2;
	[SerializeField] float SpaceBetweenX = 2;
	[SerializeField] float SpaceBetweenY = 0.5f;
	
	[SerializeField] float OffsetPositionY = 1;
	[SerializeField] float OffsetPositionX = 2.5f;
	
	[SerializeField] GameObject Star;
		
	[SerializeField] UnityEngine.GameObject[] LevelsPrefab;
	
	[SerializeField] private Font FontSelected;
	
	[SerializeField] private Button _nextPageButton;
	[SerializeField] private Button _previousPageButton;
	[SerializeField] private Button _backButton;
	
	private int _currentPage = 0;
	
	//Level GameObjects
	GameObject[] Levels;
	
	//Button/Level Scripts
	ButtonLevel[] Buttons;
	
	/// <summary>
	/// The first and last level object of each page, indexed by page.
	/// </summary>
	GameObject[] PagesLocationsRight;
	GameObject[] PagesLocationsLeft;
	//End
	
	bool _dragging;
	bool _stopITween;
	
	[SerializeField]
	private float _dragThreshold = 10;
	
	[SerializeField] protected bool _withDrag = true;
		
	bool _centerCurrentPage;
		
	void Start () 
	{
		_nextPageButton.Click += RightClick;
		_nextPageButton.ClickDown += RightClickDown;
		
		_previousPageButton.Click += LeftClick;
		_previousPageButton.ClickDown += LeftClickDown;
		
		_backButton.setClick(BackClick);
		
		// Fixed sizes. Pages * levels per page must not exceed 130, so the default 12 per page
		// allows up to 10 pages, and page entries stop at 50.
		Levels = new GameObject[130];
		Buttons = new ButtonLevel[160];
		PagesLocationsRight = new GameObject[50];
		PagesLocationsLeft = new GameObject[50];
		
		CreateLevelGrid();
	}
		
	void Update () 
	{
		#region Input Touch
		// Touches are ignored while a page button is held down.
		if (_withDrag && !PressLeft && !PressRight)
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
		
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			gotoWorldSelectMenu();
		}
		
		// Same order as the world strip: a pending stop wins, and centering waits for a later
		// frame.
		if(_stopITween)
		{
			iTween.Stop(gameObject); 
			_stopITween = false;	
		}
		else if(_centerCurrentPage)
		{
			centerCurrentPage();
			_centerCurrentPage = false;	
		}
	}
	
	#region TouchFunctions
		
	void touchDown(Vector3 position)
	{
		_stopITween = true;
		
		InitialPosition = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		
		StartScreenPoint = new Vector3(position.x, transform.position.y,InitialPosition.z);
		CurScreenPoint = StartScreenPoint;
		
		CurPosition = Camera.main.ScreenToWorldPoint(StartScreenPoint);
		Offset = transform.position - CurPosition;
	}
		
	void touchMove(Vector3 position)
	{
		CurScreenPoint = new Vector3(position.x,transform.position.y,InitialPosition.z);
		CurPosition = Camera.main.ScreenToWorldPoint(CurScreenPoint) + Offset;
		CurPosition.y = transform.position.y;
		CurPosition.z = transform.position.z;
		
		transform.position = CurPosition;
		if (!_dragging && overThreshold())
		{
			_dragging = true;
		}	
	}
		
	void touchUp(Vector3 position)
	{
		if(overThreshold())
		{
			// No distance check is made here. Any swipe past the threshold moves one page, and a
			// leftward finger motion goes to the next page.
			if(StartScreenPoint.x > CurScreenPoint.x)
			{
				//Right
				gotoNextPage();
			}
			else
			{
				//Left
				gotoPreviousPage();
			}
			
			StartCoroutine(YieldDraggingEnd());
		}
		else
		{
			// On a tap the grid animates back to the current page.
			_dragging = false;
			_centerCurrentPage = true;
		}
	}
	#endregion
	
	void CreateLevelGrid()
	{
		// Without GameMain the world stays 1 and every slot uses the locked prefab.
		int selectedWorld = 1;
		
		if(GameMain.Instance != null){
			selectedWorld = GameMain.Instance.getSelectedWorld();
		}
		
		LevelData data = null;
		int levelCounter = 0;
		
		for(int i = 0; i < Pages; i++)
		{
			for(int j = 0; j < MaxLevelsY_PerPage; j++)
			{
				for(int k = 0; k < MaxLevelsX_PerPage; k++)
				{
					// x = page * SpaceBetweenPages + column * SpaceBetweenX + OffsetPositionX, and
					// y = OffsetPositionY - row * SpaceBetweenY. With the defaults, page 1, column
					// 2, row 1 sits at (13.5, 0.5).
					Vector3 LevelLocation = new Vector3(SpaceBetweenPages*i + (k*SpaceBetweenX + OffsetPositionX),j*-SpaceBetweenY + OffsetPositionY,0);
					
					if(GameMain.Instance != null)
					{
						// Level numbers are 1-based and run row by row across pages. With the
						// defaults, the first slot on page 1 is level 13.
						data =  GameMain.Instance.getLevelData(selectedWorld, levelCounter + 1);
						
						// Worlds 1 to 4 use LevelsPrefab[0] to [3] for unlocked levels, and locked
						// ones use [4], so the array needs at least five entries.
						if(!data.Locked)
						{
							if(selectedWorld == 1)
							{
								Levels[levelCounter] = (GameObject)Instantiate(LevelsPrefab[0], LevelLocation, Quaternion.identity);
							}
							else if(selectedWorld == 2)
							{
								Levels[levelCounter] = (GameObject)Instantiate(LevelsPrefab[1], LevelLocation, Quaternion.identity);
							}
							else if(selectedWorld == 3)
							{
								Levels[levelCounter] = (GameObject)Instantiate(LevelsPrefab[2], LevelLocation, Quaternion.identity);
							}
							else if(selectedWorld == 4)
							{
								Levels[levelCounter] = (GameObject)Instantiate(LevelsPrefab[3], LevelLocation, Quaternion.identity);
							}
							
							//Setup Button
							Buttons[levelCounter] = Levels[levelCounter].GetComponent<ButtonLevel>();
							
							Buttons[levelCounter].Click += ButtonClick;
							Buttons[levelCounter].setStars(data.Stars);
							Buttons[levelCounter].setText((levelCounter + 1).ToString());
						}
						else
						{
							Levels[levelCounter] = (GameObject)Instantiate(LevelsPrefab[4], LevelLocation, Quaternion.identity);
						}
					}
					else
					{
						Levels[levelCounter] = (GameObject)Instantiate(LevelsPrefab[4], LevelLocation, Quaternion.identity);
					}
					
					Levels[levelCounter].name = "level" + (levelCounter + 1);	
					
					// Parenting makes each level move with this object when it pages.
					Levels[levelCounter].transform.parent = transform;
					
					levelCounter++;
				}
			}
			
			// These are the first and last slots of page i. With the defaults, page 1 uses indices
			// 12 and 23.
			PagesLocationsRight[i] = Levels[i*(int)(MaxLevelsY_PerPage * MaxLevelsX_PerPage)];
			PagesLocationsLeft[i] = Levels[i*(int)(MaxLevelsY_PerPage * MaxLevelsX_PerPage) + ((int)(MaxLevelsY_PerPage * MaxLevelsX_PerPage) - 1)];
		}
	}
	
	void ButtonClick(Button button, Vector3 pointer)
	{
		// A click that comes at the end of a drag does not start a level.
		if(_dragging){return;}
		
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
		
		bool found = false;
		int buttonIndex = 0;
		if(GameMain.Instance.getSelectedWorld() == 1)
		{
			// Searches Buttons for the sender. Its index plus one is the level number. Locked
			// slots hold null and never match.
			while(!found)
			{
				if(Buttons[buttonIndex] == button)
				{
					GameMain.Instance.gotoLevel(GameMain.Instance.getSelectedWorld(), buttonIndex + 1);
					found = true;
				}
				else
				{
					buttonIndex++;
				}
			}
		}
		else if(GameMain.Instance.getSelectedWorld() == 2)
		{
			while(!found)
			{
				if(Buttons[buttonIndex] == button)
				{
					GameMain.Instance.gotoLevel(GameMain.Instance.getSelectedWorld(), buttonIndex + 1);
					found = true;
				}
				else
				{
					buttonIndex++;
				}
			}
		}
		else if(GameMain.Instance.getSelectedWorld() == 3)
		{
			while(!found)
			{
				if(Buttons[buttonIndex] == button)
				{
					GameMain.Instance.gotoLevel(GameMain.Instance.getSelectedWorld(), buttonIndex + 1);
					found = true;
				}
				else
				{
					buttonIndex++;
				}
			}	
		}
		else if(GameMain.Instance.getSelectedWorld() == 4)
		{
			while(!found)
			{
				if(Buttons[buttonIndex] == button)
				{
					GameMain.Instance.gotoLevel(GameMain.Instance.getSelectedWorld(), buttonIndex + 1);
					found = true;
				}
				else
				{
					buttonIndex++;
				}
			}
		}
	}
		
	private void RightClick(Button button, Vector3 pointer)
	{
		// This sound goes through the SoundManager component on GameMain's object.
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.gameObject.GetComponent<SoundManager>().playSound(
					button.audio.clip,
					1,
					false);
		}
		// Clears the press flag so dragging works again, then moves one page.
		PressRight = false;
		gotoNextPage();
	}
		
	private void RightClickDown(Button button, Vector3 pointer)
	{
		// Turns off touch dragging until the matching Click arrives.
		PressRight = true;
	}
	
	private void LeftClick(Button button, Vector3 pointer)
	{
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.gameObject.GetComponent<SoundManager>().playSound(
					button.audio.clip,
					1,
					false);
		}
		PressLeft = false;
		gotoPreviousPage();
	}
	
	private void LeftClickDown(Button button, Vector3 pointer)
	{
		PressLeft = true;
	}
	
	private void BackClick(Button button, Vector3 pointer)
	{
		if(button.audio != null && button.audio.enabled)
		{
			GameMain.Instance.Sound.playSound(
					button.audio.clip,
					1,
					false);
		}
		
		gotoWorldSelectMenu();
	}
	
	private void gotoWorldSelectMenu()
	{
		// Loads the world menu scene by name. Escape and the back button both lead here.
		Application.LoadLevel("MenuWorlds");
	}
	
	#region HelperFunctions	
	private bool overThreshold()
	{
		float dif = StartScreenPoint.x - CurScreenPoint.x;
		dif = Mathf.Abs(dif);
		
		return dif > _dragThreshold;
	}
	
	IEnumerator YieldDraggingEnd()
	{
		yield return null;
		_dragging = false;
	}
	
	#endregion
	
	#region PageNavigation
	private void gotoNextPage()
	{
		_currentPage++;
		// Clamped to the last page, Pages - 1.
		if(_currentPage >= Pages){_currentPage = Pages - 1;}
		_centerCurrentPage = true;
	}
	
	private void gotoPreviousPage()
	{
		_currentPage--;
		if(_currentPage < 0){_currentPage = 0;}
		_centerCurrentPage = true;
	}
	
	private void centerCurrentPage()
	{
		// The target x is -page * SpaceBetweenPages, which brings page i's slots, placed at +i *
		// SpaceBetweenPages, into view.
		Vector3 DefaultX = new Vector3(_currentPage * -SpaceBetweenPages, transform.position.y, transform.position.z);
		
		iTween.MoveTo(gameObject,iTween.Hash("position",DefaultX,"easetype",iTween.EaseType.easeOutExpo));
	}
	#endregion
}
