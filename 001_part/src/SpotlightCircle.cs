/*
 * Draws a view-filling quad grid behind an orthographic camera. Its centre rectangle shows a
 * texture's interior at a normalized screen point, so it can spotlight a tracked object or, with
 * the rectangle shrunk to nothing, fade the whole view. LateUpdate eases the centre, size and
 * opacity in real time, fits the object to the camera view, and rebuilds the mesh only when the
 * size or centre changes.
 */
using UnityEngine;

public class SpotlightCircle : MonoBehaviour {
	
	public static SpotlightCircle main = null;
	
	// --- inspector exposed ---
	public Camera matchOrthoCamera;
	public Transform matchCameraRotation;
	
	public Material spotlightMat;
	
	public Vector2 centerNormalized = new Vector2(0.5f,0.25f);
	/// <summary>
	/// Half the rectangle's height as a fraction of the view; its width is also divided by the
	/// camera aspect.
	/// </summary>
	public float sizeNormalized = 0.15f;
	
	public float sizeTarget = 2;
	public float sizeChangeRate = 2;
	
	public float hideAboveSize = 2;
	
	public float movementRate = 1;
	
	Transform trackObject = null;
	public Camera trackWithCamera;
	
	// private internal
	
	float lastBuildSize = 0;
	Vector2 lastBuildCenter = Vector2.zero;
	
	public bool isBeingUsedAsFader  = false;
	public float faderOpacityTarget = 0.5f;
	public float faderOpacityCurrent = 0;
	public float faderOpacityChange = 1;
	public float opacityForSpotlightEffect = 0.7f;
	
	public float lastFrameTime = 0;
	
	/// <summary>
	/// Vertex data for a 4x4 grid, reused on each rebuild; the first 30 triangle indices hold the
	/// five quads built below.
	/// </summary>
	private Vector3[] verts = new Vector3[4*4];
	private Vector3[] norms = new Vector3[4*4];
	private Vector2[] uv = new Vector2[4*4];
	private int[] tris = new int[6*(5*3)];
	
	private MeshFilter myMF;
	
	void Awake()
	{
		main = this;
	}
	
	// Use this for initialization
	void Start () {
		myMF = gameObject.AddComponent<MeshFilter>();
		Renderer r = gameObject.AddComponent<MeshRenderer>();
		r.material = spotlightMat;
		if(trackWithCamera == null) trackWithCamera = Camera.main;
	}

	void LateUpdate () {
		
		// Real time is used so the movement and fades keep running when time scale is 0.
		float deltaTime = Time.realtimeSinceStartup - lastFrameTime;
		
		if(trackObject)
		{
			Vector3 tp = trackWithCamera.WorldToViewportPoint(trackObject.position);
			tp = new Vector2(Mathf.Clamp01(tp.x), Mathf.Clamp01(tp.y));
			centerNormalized = Utilities.MoveTowards(centerNormalized,tp,movementRate * deltaTime);
		}
		else
		{
			FreeSpotlight();
		}
		
		// Size steps toward its target: from 0.15 toward 0.4 at rate 2 with a 0.05 s frame, it
		// becomes 0.25.
		if(sizeNormalized < sizeTarget) sizeNormalized += sizeChangeRate * deltaTime;
		if(sizeNormalized > sizeTarget) sizeNormalized -= sizeChangeRate * deltaTime;
		
		// Once a freed spotlight has grown to hideAboveSize it stops drawing, unless it is fading.
		renderer.enabled = (sizeNormalized < hideAboveSize || isBeingUsedAsFader);
		
		float tempSizeToUse = sizeNormalized;
		Vector2 tempCenterToUse = centerNormalized;
		
		if(isBeingUsedAsFader)
		{
			faderOpacityCurrent = Utilities.MoveTowards(faderOpacityCurrent, faderOpacityTarget, faderOpacityChange * deltaTime);
			// A zero-size rectangle at the corner leaves the edge quads covering the whole view.
			tempSizeToUse = 0;
			tempCenterToUse = new Vector2(0,0);
			
			if(faderOpacityCurrent == 0) // When it reaches it's target, shut off the fade out being used
				isBeingUsedAsFader = false;
		}
		else
		{
			faderOpacityCurrent = opacityForSpotlightEffect;
		}
		
		spotlightMat.color = new Color(1,1,1,faderOpacityCurrent);
		

		
		

		
		if(matchOrthoCamera)
		{
			
			// Under 1 degree of z rotation, the mesh origin goes to the view's lower-left corner,
			// otherwise to its upper-right; either way it is pushed farClipPlane plus 1 along z.
			if(matchCameraRotation.rotation.eulerAngles.z < 1) // Horizontal
			{
				transform.position = matchOrthoCamera.transform.position + new Vector3(-matchOrthoCamera.orthographicSize * matchOrthoCamera.aspect, -matchOrthoCamera.orthographicSize, matchOrthoCamera.farClipPlane + 1);
			}
			else // Vertical
			{
				transform.position = matchOrthoCamera.transform.position + new Vector3(matchOrthoCamera.orthographicSize * matchOrthoCamera.aspect, matchOrthoCamera.orthographicSize, matchOrthoCamera.farClipPlane + 1);
			}
			
			// Stretches the unit mesh to the view: orthographic size 5 and aspect 1.5 give 15 by
			// 10.
			transform.localScale = new Vector3(matchOrthoCamera.orthographicSize * matchOrthoCamera.aspect * 2, matchOrthoCamera.orthographicSize * 2, 1);
			
			transform.rotation = matchCameraRotation.rotation;
		}
		
		
		if(lastBuildSize != tempSizeToUse || lastBuildCenter != tempCenterToUse)
		{
			Destroy(myMF.mesh);
			Mesh m = new Mesh();
			// Width is divided by aspect so the rectangle stays square once stretched: centre
			// (0.5,0.25), size 0.15 and aspect 1.5 give x 0.4 to 0.6 and y 0.1 to 0.4.
			Rect r = new Rect(tempCenterToUse.x - tempSizeToUse / matchOrthoCamera.aspect, tempCenterToUse.y - tempSizeToUse, tempSizeToUse * 2 / matchOrthoCamera.aspect, tempSizeToUse * 2);
			
			verts[0] = new Vector3(0,   1,      0);
			verts[1] = new Vector3(r.xMin,   1,      0);
			verts[2] = new Vector3(r.xMax,   1,      0);
			verts[3] = new Vector3(1,   1,      0);

			verts[4] = new Vector3(0,   r.yMax, 0);
			verts[5] = new Vector3(r.xMin,   r.yMax, 0);
			verts[6] = new Vector3(r.xMax,   r.yMax, 0);
			verts[7] = new Vector3(1,   r.yMax, 0);

			verts[8] = new Vector3(0,   r.yMin, 0);
			verts[9] = new Vector3(r.xMin,   r.yMin, 0);
			verts[10] = new Vector3(r.xMax,   r.yMin, 0);
			verts[11] = new Vector3(1,   r.yMin, 0);

			verts[12] = new Vector3(0,      0,      0);
			verts[13] = new Vector3(r.xMin,      0,      0);
			verts[14] = new Vector3(r.xMax,      0,      0);
			verts[15] = new Vector3(1,      0,      0);

			for(int i = 0; i < uv.Length; i++)
			{
				uv[i] = new Vector2(0.1f,0.1f);
				norms[i] = new Vector3(0,0,-1);
			}

			// UVs of 0.01 and 0.99 split the texture, so the centre quad samples its interior and
			// the outer quads sample only its thin edges.
			uv[0] = new Vector2(0,0);
			uv[1] = new Vector2(0.01f,0);
			uv[2] = new Vector2(0.99f,0);
			uv[3] = new Vector2(1,0);

			uv[4] = new Vector2(0,0.01f);
			uv[5] = new Vector2(0.01f,0.01f);
			uv[6] = new Vector2(0.99f,0.01f);
			uv[7] = new Vector2(1,0.01f);

			uv[8] = new Vector2(0,0.99f);
			uv[9] = new Vector2(0.01f,0.99f);
			uv[10] = new Vector2(0.99f,0.99f);
			uv[11] = new Vector2(1,0.99f);

			uv[12] = new Vector2(0,1);
			uv[13] = new Vector2(0.01f,1);
			uv[14] = new Vector2(0.99f,1);
			uv[15] = new Vector2(1,1);

			tris[0] = 0;
			tris[1] = 1;
			tris[2] = 12;
			tris[3] = 1;
			tris[4] = 13;
			tris[5] = 12;
			tris[6] = 1;
			tris[7] = 2;
			tris[8] = 5;
			tris[9] = 2;
			tris[10] = 6;
			tris[11] = 5;
			tris[12] = 2;
			tris[13] = 3;
			tris[14] = 14;
			tris[15] = 3;
			tris[16] = 15;
			tris[17] = 14;
			tris[18] = 9;
			tris[19] = 10;
			tris[20] = 13;
			tris[21] = 10;
			tris[22] = 14;
			tris[23] = 13;
			// Indices 24 to 29 form the centre quad over the rectangle; the earlier ones are the
			// left, top, right and bottom strips.
			tris[24] = 5;
			tris[25] = 6;
			tris[26] = 9;
			tris[27] = 6;
			tris[28] = 10;
			tris[29] = 9;
			
			
			m.vertices = verts;
			m.normals = norms;
			m.uv = uv;
			m.triangles = tris;
			myMF.mesh = m;
			
			myMF.mesh.RecalculateBounds();
		}

		lastBuildSize = tempSizeToUse;
		lastBuildCenter = tempCenterToUse;
		lastFrameTime = Time.realtimeSinceStartup;
	}
	
	public static void LockSpotlight(Transform newTarget)
	{
		main.trackObject = newTarget;
		// 0.4 shrinks the spotlight around the target; FreeSpotlight's 2 grows it until it hides.
		main.sizeTarget = 0.4f;
	}
	
	public static void FreeSpotlight()
	{
		main.trackObject = null;
		main.sizeTarget = 2;
		
	}
	
	public static void EnableFader(float targetOpacity)
	{
		main.renderer.enabled = true; // Force it back on
		
		main.faderOpacityTarget = targetOpacity;
		
		if(!main.isBeingUsedAsFader) // As of yet, we aren't being used as a fader
		{
			main.isBeingUsedAsFader = true;
			main.faderOpacityCurrent = 0;
		}
		
		// 9999 differs from any built size, so the next LateUpdate rebuilds the mesh.
		main.lastBuildSize = 9999; // Force it to rebuild the mesh
	}
	
	public static void DisableFader()
	{
		main.faderOpacityTarget = 0;
		// LateUpdate re-enables the renderer while fader mode lasts, so the opacity still eases
		// down to 0 before fader mode ends.
		main.renderer.enabled = false;
	}
}
