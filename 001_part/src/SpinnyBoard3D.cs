using UnityEngine;
using System.Collections;

public class SpinnyBoard3D : MonoBehaviour {
	
	public Vector3 axis = Vector3.up;
	public iTween.EaseType easeType;
	public float duration = 0.4f;
	public float distance = 5;
	public float heightOffset = 0;
	public Camera useCamera;
	public AudioClip spinnyWooshSound;
	public Shader shader;
	
	private float width = 0.01f;
	
	GameObject depthPrefab;
	RenderTexture backBuffer;
	RenderTexture frontBuffer;
	MeshRenderer boardSide1;
	MeshRenderer boardSide2;
	
	GameObject depthGO;
	static Camera perspectiveCam;
	static Camera boardRenderCam = null;
	Transform board;
	public static SpinnyBoard3D main;
	
	bool flipped = false;
	bool suppressNextSpin = false;
	
	void Awake()
	{		
		// The render camera is static, so only the first instance builds the cameras and board and
		// sets main; later instances skip this setup and switch themselves off.
		if(boardRenderCam != null)
		{
			enabled = false;
			return;
		}
		
		if(useCamera == null)
			useCamera = Camera.mainCamera;
		
		main = this;
		
		GameObject go;
		
		go = new GameObject("Spinner Render Cam");
		boardRenderCam = go.AddComponent<Camera>();
		boardRenderCam.enabled = false;
		boardRenderCam.orthographic = useCamera.orthographic;
		boardRenderCam.orthographicSize = useCamera.orthographicSize;
		boardRenderCam.aspect = useCamera.aspect;
		boardRenderCam.depth = useCamera.depth;
		boardRenderCam.farClipPlane = useCamera.farClipPlane;
		boardRenderCam.nearClipPlane = useCamera.nearClipPlane;
		// This camera renders only the "Spinning Menu" layer, and only by explicit Render() calls
		// into a texture.
		boardRenderCam.cullingMask = (1 << LayerMask.NameToLayer("Spinning Menu"));
		
		boardRenderCam.transform.parent = transform;
		boardRenderCam.transform.position = useCamera.transform.position;

		// Add the game object for the perspective camera
		go = new GameObject("Perspective Render Cam");
		go.AddComponent<ModifyCameraForIPad>();
		perspectiveCam = go.AddComponent<Camera>();
		perspectiveCam.enabled = true;
		perspectiveCam.orthographic = false;
		// Depth 50 with a depth-only clear draws the spinning board on top of the ordinary
		// cameras.
		perspectiveCam.depth = 50;
		
		perspectiveCam.transform.parent = transform;
		perspectiveCam.transform.position = transform.position;
		perspectiveCam.clearFlags = CameraClearFlags.Depth;
		
		go = new GameObject("Board");
		board = go.transform;
		board.transform.parent = transform;
		board.transform.localPosition = Vector3.zero;
		
	}
	
	// Use this for initialization
	void Start () {
		
		// Both buffers are screen-sized, so each can hold a full frame of a menu.
		frontBuffer = new RenderTexture(Screen.width,Screen.height,0);
		backBuffer = new RenderTexture(Screen.width, Screen.height, 0);
		
		frontBuffer.depth = 24;
		backBuffer.depth = 24;
		
		// Both textures need to be initialized as the color of the screen being faded to.
		RenderTexture.active = frontBuffer;
		GL.Clear(true,true,Color.clear);
		RenderTexture.active = backBuffer;
		GL.Clear(true,true,Color.clear);
		RenderTexture.active = null;
		
		boardSide1 = CreateBoardContentsOverlay("Board1");
		boardSide2 = CreateBoardContentsOverlay("Board2");
		boardSide1.transform.parent = board.transform;
		boardSide2.transform.parent = board.transform;
		
		boardSide1.renderer.material.mainTexture = frontBuffer;
		boardSide2.renderer.material.mainTexture = backBuffer;
		
	}
	
	/// <summary>
	/// Each call toggles flipped, and that decides which buffer sits on which face and which end
	/// pose the board starts from.
	/// </summary>
	public IEnumerator SpinMe(bool clockwise)
	{
		
		// Switch the textures
		if(!flipped)
		{
			boardSide1.renderer.material.mainTexture = frontBuffer;
			boardSide2.renderer.material.mainTexture = backBuffer;
			flipped = true;
		}
		else
		{
			boardSide1.renderer.material.mainTexture = backBuffer;
			boardSide2.renderer.material.mainTexture = frontBuffer;
			flipped = false;
		}
		
		// To fade in the board by rotating it, we draw the board in the perpsective projection.
		// Disable the rendering so it isn't drawn with the non perspective projection, we don't
		// want to see it go away without the nice perpsective projection as it's rotating.
		useCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Spinning Menu"));
		boardSide1.gameObject.active = true;
		boardSide2.gameObject.active = true;
		
		Quaternion fromRotation = Quaternion.Euler(0,0,0);
		Quaternion toRotation = Quaternion.Euler(0,180,0);
		
		// Fix for the odd way phones work.
		if(axis.x > 0)
		{
			toRotation = Quaternion.Euler(180,0,0);
		}
		
		
		Vector3 fromPosition = perspectiveCam.transform.forward * distance;
		Vector3 toPosition = perspectiveCam.transform.forward * (distance+width);
		
		// Fix for the odd way phones work.
		if(axis.x > 0)
		{
			fromPosition.y = heightOffset;
			toPosition.y = heightOffset;
		}
		else
		{
			fromPosition.x = heightOffset;
			toPosition.x = heightOffset;
		}
		
		board.transform.localPosition = flipped ? fromPosition : toPosition;
		board.transform.localRotation = flipped ? fromRotation : toRotation;
		
		string axisString = "x";
		
		if(axis.y > 0)
			axisString = "y";
		else if(axis.z > 0)
			axisString = "z";
		
		if(audio != null)
			audio.PlayOneShot(spinnyWooshSound);
		
		// An amount of 0.5 is half a turn in iTween, i.e. 180 degrees, so the hidden face ends up
		// showing.
		iTween.RotateBy(board.gameObject,iTween.Hash(axisString,clockwise ? -0.5f : 0.5f, "time", duration, "isLocal", true, "easetype", easeType));

		yield return new WaitForSeconds(duration);
		
		// The tween is stopped and the pose set exactly, so ease rounding cannot leave the board
		// slightly off its end pose.
		iTween.Stop(board.gameObject);
		
		board.transform.localRotation = flipped ? toRotation : fromRotation;
		board.transform.localPosition = flipped ? toPosition : fromPosition;
		boardSide1.gameObject.active = false;
		boardSide2.gameObject.active = false;
		
		useCamera.cullingMask |= (1 << LayerMask.NameToLayer("Spinning Menu"));
	}
	
	/// <summary>
	/// Undoes the layer mask and hides the faces, but any running SpinMe coroutine keeps going.
	/// </summary>
	public void Cancel()
	{
		useCamera.cullingMask |= (1 << LayerMask.NameToLayer("Spinning Menu"));
		boardSide1.gameObject.active = false;
		boardSide2.gameObject.active = false;
	}
	
	/// <summary>
	/// Every child is moved onto the render layer for a moment, so the render camera sees only this
	/// object. Afterwards every child gets the root's old layer back, not its own.
	/// </summary>
	void RenderGameObjectToTexture(GameObject boardContents, RenderTexture texture)
	{
		
		// Changed the layer on everything for a little bit for the rendering
		int oldLayer = boardContents.layer;
		int newLayer = LayerMask.NameToLayer("Spinning Menu");
		foreach (Transform t in boardContents.GetComponentsInChildren<Transform>(true))
		{
		    t.gameObject.layer=newLayer;
		}
		
		// Settings are copied again on every render, so changes to the main camera since Awake are
		// picked up.
		boardRenderCam.orthographic = useCamera.orthographic;
		boardRenderCam.orthographicSize = useCamera.orthographicSize;
		boardRenderCam.aspect = useCamera.aspect;
		boardRenderCam.depth = useCamera.depth;
		boardRenderCam.farClipPlane = useCamera.farClipPlane;
		boardRenderCam.nearClipPlane = useCamera.nearClipPlane;
		boardRenderCam.transform.position = useCamera.transform.position;
		
		boardRenderCam.targetTexture = texture;
		boardRenderCam.Render();
		
		// Change it back...
		foreach (Transform t in boardContents.GetComponentsInChildren<Transform>(true))
		{
		    t.gameObject.layer = oldLayer;
		}
	}
	
	public void RenderToFrontBuffer(GameObject menuGameobject)
	{
		RenderGameObjectToTexture(menuGameobject,frontBuffer);
	}
	
	public void RenderToBackBuffer(GameObject menuGameobject)
	{
		RenderGameObjectToTexture(menuGameobject,backBuffer);
	}
	
	/// <summary>
	/// One suppressed call is used up by the next Spin(); the one after that spins normally.
	/// </summary>
	public void Spin()
	{
		if(suppressNextSpin)
		{
			suppressNextSpin = false;
			return;
		}
		
		Spin(true);
	}
	
	public void SuppressNextSpin()
	{
		suppressNextSpin = true;
	}
	
	public void Spin(bool clockwise)
	{
		// Due to some very odd behavior in the iPhone 4S and 4G. Spinning the board about
		// the x axis causes the textures to be drawn upside down. Odd, I can't tel why, but it
		// seems to be a driver issue, whatever it is doesn't happen on the iPad, but it happens on
		// the iPhones. It renders the menus upside down, which get's very dizzying when it starts spinning.
		// Anyways, we tackle the problem by when spinning cards fades IN rotate the cards 180 degrees at the
		// start. This takes care of the odd flipping on the 4S and 4G hardware.
		
		if(axis.x > 0)
		{
			// Both faces take their offset from side 1's scale. A zero scale, before the first
			// Update, would divide by zero.
			boardSide1.material.mainTextureOffset = new Vector2(0,heightOffset / boardSide1.transform.localScale.y);
			boardSide2.material.mainTextureOffset = new Vector2(0,heightOffset / boardSide1.transform.localScale.y);
		}
		else
		{
			boardSide1.material.mainTextureOffset = new Vector2(heightOffset / boardSide1.transform.localScale.x,0);
			boardSide2.material.mainTextureOffset = new Vector2(heightOffset / boardSide1.transform.localScale.x,0);
		}
		
		StartCoroutine(SpinMe(clockwise));
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetKeyDown(KeyCode.B))
		{
			Spin();
		}
		
		// Now that we have a perspective camera we need to size the polaroid to look normal.
		// This makes it look natural and nice.
		// http://answers.unity3d.com/questions/228037/how-do-i-scale-a-plane-to-the-camera-screen.html
		
		Camera cam = perspectiveCam;
		
	    float fov = cam.fieldOfView;
		// This is the frustum height at the board distance; with distance 5 and fov 60, height =
		// 2*5*tan(30°) ≈ 5.77.
		float realHeight = 2.0f * distance * Mathf.Tan( fov*0.5f*Mathf.Deg2Rad );
        float realWidth = realHeight * cam.aspect;
		// This equals realHeight again, because it multiplies by aspect and then divides by it.
		float realDepth = realWidth / cam.aspect;
		
		boardSide1.transform.localScale = new Vector3(realWidth,realDepth,1.0f);
		boardSide1.transform.localPosition = Vector3.zero;
		
		// The back face sits width behind the front, and its negative scale mirrors it so it reads
		// correctly from the other side.
		boardSide2.transform.localPosition = cam.transform.forward * width;
		
		// Fix for the odd way phones work.
		if(axis.x > 0)
		{
			boardSide2.transform.localScale = new Vector3(realWidth,-realDepth,-1.0f);
		}
		else
		{
			boardSide2.transform.localScale = new Vector3(-realWidth,realDepth,-1.0f);
		}
		
	}
	
	private MeshRenderer CreateBoardContentsOverlay(string boardName)
	{
		
		// Generate the vertices.
        Vector3 vert1 = new Vector3(-0.5f, -0.5f, 0);
        Vector3 vert2 = new Vector3(-0.5f, 0.5f, 0);
        Vector3 vert3 = new Vector3(0.5f, 0.5f, 0);
        Vector3 vert4 = new Vector3(0.5f, -0.5f, 0);
		
        // Generate the UV coordinates.
        Vector2 UV1 = new Vector2(0, 0);
        Vector2 UV2 = new Vector2(0, 1);
        Vector2 UV3 = new Vector2(1, 1);
        Vector2 UV4 = new Vector2(1, 0);
		
		Mesh boardMesh = new Mesh();
        Vector3[] vertices = new Vector3[]{vert1,vert2,vert3,vert4};
        // The winding 0-1-2, 2-3-0 faces the quad toward -Z, which is where the perspective camera
        // looks from.
        int[] triangles = new int[] { 0, 1, 2, 2, 3, 0 };
        Vector2[] UVs = new Vector2[]{UV1,UV2,UV3,UV4};
        boardMesh.vertices = vertices;
        boardMesh.triangles = triangles;
        boardMesh.uv = UVs;
        boardMesh.RecalculateBounds();
        boardMesh.RecalculateNormals();
		
		GameObject go = new GameObject(boardName);
		MeshFilter meshFilter = go.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
		meshRenderer.material = new Material(shader);
		
		meshFilter.mesh = boardMesh;
		
		return meshRenderer;
	}
}
