/*
 * Touch-controlled orthographic camera. Update turns touch phases into pointer down, move and up
 * calls, which append per-finger samples to m_touches. FixedUpdate runs only while Move is set: it
 * follows Target or glides on decaying inertia, then applies the latest samples, panning with one
 * finger and zooming with two. Positions and zoom are kept inside the screen rectangle spanned by
 * the two border transforms.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class CameraMotion : MonoBehaviour {
	/// <summary>
	/// One sample of a finger; elapsed is the time since that finger's previous sample, and 0 for
	/// the first.
	/// </summary>
	private class TouchInstance
	{
		public Vector3 screen;
		public Vector3 world;
		public int touchId;
		public float time;
		public float elapsed;
		public TouchInstance(Vector3 screen, Vector3 world, int touchId, float time, float elapsed)
		{
			this.screen=screen;
			this.world=world;
			this.touchId=touchId;
			this.elapsed=elapsed;
			this.time=time;
		}
	}

	[SerializeField]
	private bool m_move;

	[SerializeField]
	private Transform m_blBorder;

	[SerializeField]
	private Transform m_trBorder;

	[SerializeField]
	private bool m_freezeX;

	[SerializeField]
	private bool m_freezeY;

	[SerializeField]
	private bool m_freezeZ;

	[SerializeField]
	private bool m_touchEnabled;

	[Range(0.0f,1.0f)]
	[SerializeField]
	private float m_touchSensitivity;

	[SerializeField]
	private bool m_zoom;

	[SerializeField]
	private float m_minZoom;

	[SerializeField]
	private float m_maxZoom;

	[Range(0.0f,1.0f)]
	[SerializeField]
	private float m_zoomSensibility;

	[SerializeField]
	private Vector3 m_anchor;

	[SerializeField]
	private Transform m_target;

	[SerializeField]
	private bool m_track;
	
	[SerializeField]
	private float m_trackSpeed;

	/// <summary>
	/// Inertia is multiplied each fixed step by Clamp01(power * fixedDeltaTime). With a 0.02 s
	/// step, 25 halves it, 50 or more never decays it, and 0 stops it at once.
	/// </summary>
	[Range(0,64)]
	[SerializeField]
	private float m_inertiaPower;
	
	private bool m_touchMoving;

	/// <summary>
	/// Set once a one-finger pan moves the camera; while it is set, Track reads false and inertia
	/// is not applied.
	/// </summary>
	private bool m_dragging;

	private Vector3 m_inertia;

	private Camera m_camera;
	
	private List<TouchInstance> m_touches;
	
	private float m_lastZoomDistance;

	public bool Move {
		get { return this.m_move; }
		set { this.m_move = value; }
	}

	public bool FreezeX {
		get { return this.m_freezeX; }
		set { this.m_freezeX = value; }
	}

	public bool FreezeY {
		get { return this.m_freezeY; }
		set { this.m_freezeY = value; }
	}

	public bool FreezeZ {
		get { return this.m_freezeZ; }
		set { this.m_freezeZ = value; }
	}
	
	public bool TouchEnabled {
		get { return this.m_touchEnabled; }
		set { this.m_touchEnabled = value; }
	}

	public float TouchSensitivity {
		get { return this.m_touchSensitivity; }
		set { this.m_touchSensitivity = value; }
	}

	public bool Zoom {
		get { return this.m_zoom; }
		set { this.m_zoom = value; }
	}

	public float ZoomMin {
		get { return this.m_minZoom; }
		set { this.m_minZoom = value; }
	}

	public float ZoomMax {
		get { return this.m_maxZoom; }
		set { this.m_maxZoom = value; }
	}

	public float ZoomSensibility {
		get { return this.m_zoomSensibility; }
		set { this.m_zoomSensibility = value; }
	}

	public Transform Target {
		get { return this.m_target; }
		set { this.m_target = value; }
	}

	public bool Track {
		get {
			if (this.Target == null)
			{
				return false;
			}

			if (this.Dragging)
			{
				return false;
			}

			return this.m_track;
		}
		set {
			if (value)
			{
				if (this.Target != null)
				{
					this.m_track = value;
				}
			}
			else
			{
				this.m_track = value;
			}
		}
	}
	
	public float TrackSpeed {
		get { return this.m_trackSpeed; }
		set { this.m_trackSpeed = value; }
	}

	public bool Dragging {
		get { return this.m_dragging; }
	}

	void Awake () {
		this.m_dragging=false;
		this.m_touchMoving=false;
		this.m_lastZoomDistance=0;
		this.m_inertia=Vector3.zero;
		this.m_touches=new List<TouchInstance>();
		this.m_camera=GetComponent<Camera>();
	}
	
	void Update () {
		if(TouchEnabled)
		{
			// Moved and Stationary both add a sample, so each held finger gains one entry per
			// frame until it lifts.
			foreach(Touch t in Input.touches)
			{
				if(t.phase==TouchPhase.Began)
				{
					OnPointerDown(t.position,t.fingerId);
				}
				else if(t.phase==TouchPhase.Ended||t.phase==TouchPhase.Canceled)
				{
					OnPointerUp(t.position,t.fingerId);
				}
				else if(t.phase==TouchPhase.Moved||t.phase==TouchPhase.Stationary)
				{
					OnPointerMove(t.position,t.fingerId);
				}
			}
		}
	}
	
	void FixedUpdate () {
		// Pinch zoom also runs only inside this block, so it needs Move set as well as Zoom.
		if(Move)
		{
			Vector3 old=transform.position;

			if(Track)
			{
				if(Target!=null)
				{
					Vector3 trP=Target.position+m_anchor;
					// Moves TrackSpeed * fixedDeltaTime of the remaining distance each step, so 5
					// * 0.02 covers 10%. A factor of 1 or more snaps to the target.
					Vector3 smP=Vector3.Lerp(transform.position, trP, TrackSpeed * Time.fixedDeltaTime);
					smP=FreezeAxis(smP,old);
					smP=Clamp(smP);
					transform.position=smP;
				}
			}
			else if(HasInertia()&&!Dragging)
			{
				Vector3 np=transform.position + m_inertia;
				m_inertia *= Mathf.Clamp01(m_inertiaPower * Time.fixedDeltaTime);
				np=FreezeAxis(np,old);
				np=Clamp(np);
				transform.position = np;
			}
			
			if(m_touchMoving)
			{
				UpdatePointerMove();
			}
		}
	}
	
	private void OnPointerDown(Vector3 position, int touchId)
	{
		Vector3 world=m_camera.ScreenToWorldPoint(position);
		m_touches.Add(new TouchInstance(position, world, touchId, Time.time, 0));
		// If another finger already has samples, its distance to this one becomes the pinch
		// baseline, so the first zoom step does not jump.
		TouchInstance tE=m_touches.FindLast(x=>!(x.touchId==touchId));
		if(tE!=null)
			this.m_lastZoomDistance=(tE.world-world).magnitude;
	}
	
	private void OnPointerUp(Vector3 position, int touchId)
	{
		// Inertia is recomputed only when the lifting finger is the last one with samples;
		// otherwise m_inertia keeps its value.
		if(m_touches.FindAll(x=>!(x.touchId==touchId)).Count<=0)
			m_inertia=CalculateInertia();
		m_touches.RemoveAll(x=>x.touchId==touchId);
		m_dragging=false;
		m_touchMoving=false;
	}
	
	private void OnPointerMove(Vector3 position, int touchId)
	{
		Vector3 world=m_camera.ScreenToWorldPoint(position);
		TouchInstance source=m_touches.FindLast(x=>x.touchId==touchId);
		// Expects a Began sample for this finger to be in m_touches already; elapsed is measured
		// from that finger's latest sample.
		TouchInstance pointer = new TouchInstance(position, world, touchId, Time.time, Time.time - source.time);
		m_touches.Add(pointer);
		m_touchMoving = true;
	}	
	
	private void UpdatePointerMove()
	{
		if(m_touches.Count<2)
			return;

		// The newest sample decides which finger drives this step, and lastP is that finger's
		// previous sample.
		TouchInstance last=m_touches[m_touches.Count-1];
		List<TouchInstance> lastS=m_touches.FindAll(x=>x.touchId==last.touchId);

		if(lastS.Count<2)
			return;

		TouchInstance lastP=lastS[lastS.Count-2];

		TouchInstance tZ=m_touches.FindLast(x=>!(x.touchId==last.touchId));
		if(tZ!=null)
		{
			List<TouchInstance> tZS=m_touches.FindAll(x=>x.touchId==tZ.touchId);
			if(this.Zoom)
			{
				Vector3 dPosition = Vector3.zero;
				// Each finger's position is the mean of its last five world samples, or of all of
				// them when there are fewer, which smooths jitter.
				if(lastS.Count>4)
				{
					for(int i=lastS.Count-5;i<lastS.Count;i++)
					{
						dPosition+=lastS[i].world;
					}
					dPosition/=5;
				}
				else
				{
					for(int i=0;i<lastS.Count;i++)
					{
						dPosition+=lastS[i].world;
					}
					dPosition/=lastS.Count;
				}

				Vector3 zPosition = Vector3.zero;

				if(tZS.Count>4)
				{
					for(int i=tZS.Count-5;i<tZS.Count;i++)
					{
						zPosition+=tZS[i].world;
					}
					zPosition/=5;
				}
				else
				{
					for(int i=0;i<tZS.Count;i++)
					{
						zPosition+=tZS[i].world;
					}
					zPosition/=tZS.Count;

				}

				float cDistance = (zPosition-dPosition).magnitude;
				
				if(m_camera!=null)
				{
					float zoom = m_camera.orthographicSize;
					// Spreading the fingers shrinks the orthographic size: a distance gain of 2
					// with sensibility 0.5 lowers it by 1. The size is then limited to min and max
					// and fitted to the borders, and the position is re-clamped for it.
					zoom -= (cDistance - this.m_lastZoomDistance) * ZoomSensibility;
					zoom = Mathf.Clamp(zoom, m_minZoom, m_maxZoom);
					zoom = Clamp(zoom);
					m_camera.orthographicSize = zoom;
					transform.position=Clamp(transform.position);
				}
				
				this.m_lastZoomDistance = cDistance;
			}
		}
		else if(this.Move)
		{
			// Previous minus latest world point moves the camera opposite to the finger, so the
			// scene follows it, scaled by TouchSensitivity.
			Vector3 mPosition = lastP.world - last.world;
			Vector3 bPosition = this.transform.position + mPosition * TouchSensitivity;
			bPosition=this.FreezeAxis(bPosition,transform.position);
			bPosition=Clamp(bPosition);
			transform.position = bPosition;

			if(!this.m_dragging)
				this.m_dragging=true;
		}
	}

	private Vector3 FreezeAxis(Vector3 position, Vector3 clamp)
	{
		if (this.FreezeX)
		{
			position.x = clamp.x;
		}
		if (this.FreezeY)
		{
			position.y = clamp.y;
		}
		if (this.FreezeZ)
		{
			position.z = clamp.z;
		}
		return position;
	}

	private Vector3 Clamp(Vector3 position)
	{
		if(m_camera==null)
			return position;
		if(m_trBorder==null || m_blBorder==null)
			return position;

		// Works in screen pixels: the borders project to a rectangle assumed to run bottom-left to
		// top-right, and the view is a screen-sized rectangle centred on the position's
		// projection.
		Vector3 psC = m_camera.WorldToScreenPoint(position);
		Vector3 bsBL = m_camera.WorldToScreenPoint(m_blBorder.transform.position);
		Vector3 bsTR = m_camera.WorldToScreenPoint(m_trBorder.transform.position);
		Rect bRc = new Rect(bsBL.x, bsBL.y, bsTR.x - bsBL.x, bsTR.y - bsBL.y);
		Vector2 camEX = Vector2.zero;
		camEX.x=m_camera.pixelWidth;
		camEX.y=m_camera.pixelHeight;
		Rect camRc = new Rect(psC.x - camEX.x * 0.5f, psC.y - camEX.y * 0.5f, camEX.x, camEX.y);
		
		if ((!bRc.Contains(new Vector2(camRc.xMin, camRc.yMin)) || !bRc.Contains(new Vector2(camRc.xMin, camRc.yMax))
		     || !bRc.Contains(new Vector2(camRc.xMax, camRc.yMax)) || !bRc.Contains(new Vector2(camRc.xMax, camRc.yMin))))
		{
			
			// If the borders are narrower or shorter than the screen, only the short axis is set,
			// so the view's left or bottom edge meets the border. Otherwise the centre is clamped:
			// borders from 0 to 1000 px on an 800 px screen keep x within 400 to 600.
			if (bRc.width < camRc.width || bRc.height < camRc.height) {
				if (bRc.width < camRc.width)
					psC.x = bRc.xMin + camRc.width * 0.5f;
				if (bRc.height < camRc.height)
					psC.y = bRc.yMin + camRc.height * 0.5f;
			} else {
				psC.x = Mathf.Clamp(psC.x, bRc.xMin+camRc.width*0.5f, bRc.xMax - camRc.width * 0.5f);
				psC.y = Mathf.Clamp(psC.y, bRc.yMin+camRc.height*0.5f, bRc.yMax - camRc.height * 0.5f);
			}
		}
		
		psC = m_camera.ScreenToWorldPoint(psC);
		return psC;
	}
	
	private float Clamp(float zoom)
	{
		if(m_camera==null)
			return zoom;
		if(m_trBorder==null || m_blBorder==null)
			return zoom;

		float savedZoom = m_camera.orthographicSize;
		// The size is applied temporarily so the borders are measured as they would appear at the
		// new zoom, and restored before returning.
		m_camera.orthographicSize = zoom;
		Vector3 psC = m_camera.WorldToScreenPoint(transform.position);
		Vector3 bsBL = m_camera.WorldToScreenPoint(m_blBorder.transform.position);
		Vector3 bsTR = m_camera.WorldToScreenPoint(m_trBorder.transform.position);
		Rect bRc = new Rect(bsBL.x, bsBL.y, bsTR.x - bsBL.x, bsTR.y - bsBL.y);
		Vector2 camEX = Vector2.zero;
		camEX.x=m_camera.pixelWidth;
		camEX.y=m_camera.pixelHeight;
		Rect camRc = new Rect(psC.x - camEX.x * 0.5f, psC.y - camEX.y * 0.5f, camEX.x, camEX.y);
		float zoomBuilding = zoom;
		
		// Borders that appear smaller than the screen scale the size by their ratio. 600 px of
		// border on an 800 px screen at size 5 gives 3.75, where they fill the width. When both
		// axes are short, the smaller ratio wins.
		if (bRc.width < camRc.width || bRc.height < camRc.height) {
			if (bRc.width < camRc.width && bRc.height < camRc.height) {
				float diffX = (bRc.width / camRc.width);
				float diffY = (bRc.height / camRc.height);
				zoomBuilding = (diffX < diffY ? diffX : diffY);
				zoomBuilding = m_camera.orthographicSize * zoomBuilding;
			} else {
				if (bRc.width < camRc.width) {
					zoomBuilding = (bRc.width / camRc.width);
					zoomBuilding = m_camera.orthographicSize * zoomBuilding;
				}
				if (bRc.height < camRc.height) {
					zoomBuilding = (bRc.height / camRc.height);
					zoomBuilding = m_camera.orthographicSize * zoomBuilding;
				}
			}
		}

		m_camera.orthographicSize = savedZoom;
		return zoomBuilding;
	}
	
	/// <summary>
	/// Sums the steps between consecutive samples, earlier minus later like a pan. Each step is
	/// weighted by (1 - Clamp01(elapsed difference))^2, so a 0.5 s gap counts a quarter. The sum is
	/// divided by the sample count, and a single sample gives zero.
	/// </summary>
	private Vector3 CalculateInertia()
	{
		Vector3 vel = Vector3.zero;
		for (int i = 0; i < m_touches.Count-1; i++)
		{
			Vector3 delta = m_touches[i].world - m_touches[i + 1].world;
			delta *= Mathf.Pow(1.0f - Mathf.Clamp01(m_touches[i + 1].elapsed - m_touches[i].elapsed), 2);
			vel += delta;
		}
		vel /= m_touches.Count;
		return vel;
	}
	
	private bool HasInertia()
	{
		if (this.m_inertia.magnitude > float.Epsilon)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
