/*
 * Draws an outline around a TextMesh. Start creates eight child TextMeshes that share one copied
 * material. In each LateUpdate where the first child's colour or text no longer matches the
 * parent, every child takes the parent's text settings and is placed pixelSize screen pixels away
 * in one of eight compass directions, with positions worked out through camera, which falls back
 * to Camera.main.
 */
using UnityEngine;

public class TextOutlineScript : MonoBehaviour
{
	public float pixelSize = 1.0f;
	public Camera camera;
	public Color outlineColor = Color.black;
	
	TextMesh textMesh;
	TextMesh[] border;
	Material borderMaterial;
	
	
	// Use this for initialization
	void Start ()
	{
		textMesh = GetComponent<TextMesh> ();
		MeshRenderer theirRenderer = GetComponent<MeshRenderer> ();

		if (camera == null)
		{
			camera = Camera.main;
		}
		
		borderMaterial = new Material(theirRenderer.material);
		border = new TextMesh[8 + 1];

		for (int i = 0; i < 8; i++)
		{
			GameObject g = new GameObject ("outline", typeof (TextMesh));
			g.transform.parent = transform;
			g.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			g.layer = gameObject.layer;
			g.renderer.enabled = renderer.enabled;
			outlineColor.a = textMesh.color.a;
			
			MeshRenderer childRenderer = g.GetComponent<MeshRenderer> ();
			childRenderer.material = borderMaterial;
			childRenderer.castShadows = false;
			childRenderer.receiveShadows = false;

			border[i] = g.GetComponent<TextMesh> ();
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		//Check only one of the outline text children and see if it differs from the parent text
		TextMesh example = border [0];
		// Only border[0] is compared, so a change to the parent's font, size or position alone,
		// with text and colour unchanged, neither moves nor restyles the children.
		if (outlineColor != example.color || textMesh.text != example.text)
		{
			Vector3 original = camera.WorldToScreenPoint (transform.position);
			outlineColor.a = textMesh.color.a;

			for (int i = 0; i < 8; i++)
			{
				example = border[i];
				example.color = outlineColor;
				example.text = textMesh.text;
					
				example.alignment = textMesh.alignment;
				example.anchor = textMesh.anchor;
				example.characterSize = textMesh.characterSize;
				example.font = textMesh.font;
				example.fontSize = textMesh.fontSize;
				example.fontStyle = textMesh.fontStyle;
				example.richText = textMesh.richText;
				example.tabSize = textMesh.tabSize;
				example.lineSpacing = textMesh.lineSpacing;
				example.offsetZ = textMesh.offsetZ;
					
				//Move the text mesh
				Vector3 a = GetOffset (i) * pixelSize;
				
				//Find the relative position
				Vector3 pos = camera.ScreenToWorldPoint (original + a);
				// The parent's screen point plus the offset is turned back into world space at the
				// same depth; with pixelSize 2, child 3 sits 2 pixels right of and 2 pixels below
				// the parent.
				example.transform.position = pos;
			}
		}
	}
	
	Vector3 GetOffset (int i)
	{
		// Indices run clockwise from straight up; for the indices 0 to 7 used here the default
		// branch is never reached.
		switch (i % 8)
		{
		case 0:
			return new Vector3 (0, 1, 0);
		case 1:
			return new Vector3 (1, 1, 0);
		case 2:
			return new Vector3 (1, 0, 0);
		case 3:
			return new Vector3 (1, -1, 0);
		case 4:
			return new Vector3 (0, -1, 0);
		case 5:
			return new Vector3 (-1, -1, 0);
		case 6:
			return new Vector3 (-1, 0, 0);
		case 7:
			return new Vector3 (-1, 1, 0);
		default:
			return Vector3.zero;
		}
	}
}
