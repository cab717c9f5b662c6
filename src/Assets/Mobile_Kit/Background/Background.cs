/*
 * Applies parallax: each frame, the followed object's movement since the previous frame is passed
 * to every layer, and each layer moves its transform by that movement scaled per axis. The
 * followed object is Target, or this object itself when Target is null. Awake stores the starting
 * position so that the first Update sees only real movement.
 */
using UnityEngine;
using System;

[Serializable]
public class BackgroundLayer
{
	[SerializeField]
	private Vector3 m_movementScale;

	[SerializeField]
	private Transform m_object;

	public BackgroundLayer(Transform obj, Vector3 scale) {
		this.m_movementScale = scale;
		this.m_object = obj;
	}

	public Vector3 MovementScale {
		get {
			return this.m_movementScale;
		}
		set {
			this.m_movementScale = value;
		}
	}

	public Transform Object {
		get {
			return this.m_object;
		}
		set {
			this.m_object = value;
		}
	}

	/// <summary>
	/// Scales component by component: p (2,1,0) with scale (0.5,0,1) moves the layer by (1,0,0),
	/// and a zero component pins that axis.
	/// </summary>
	public void Move (Vector3 p) {
		Vector3 ws = p;
		ws.Scale(this.MovementScale);
		this.Object.transform.position = this.Object.transform.position + ws;
	}
}

public class Background : MonoBehaviour
{		
	[SerializeField]
	private Transform m_target;

	[SerializeField]
	private BackgroundLayer[] m_layers;

	private Vector3 m_dtPosition;

	public Transform Target {
		get {
			return this.m_target;
		}
		set {
			this.m_target = value;
		}
	}

	void Awake () {
		this.m_dtPosition = this.Target == null ? this.transform.position : this.Target.position;
	}
	
	void Update () {
		if (this.Target == null) {
			Vector3 mV = this.transform.position - this.m_dtPosition;

			foreach (BackgroundLayer layer in this.m_layers)
			{
				layer.Move(mV);
			}

			this.m_dtPosition = this.transform.position;
		}
		else
		{
			Vector3 mV = this.Target.position - this.m_dtPosition;

			foreach (BackgroundLayer layer in this.m_layers)
			{
				layer.Move(mV);
			}
			
			this.m_dtPosition = this.Target.position;
		}
	}
}
