/*
 * Animates a sprite sheet on a quad by moving its UVs to one tile per frame. CreateRenderPlane
 * builds the quad under the container. Update picks the frame from elapsed time and fps. SetFrame
 * maps a frame number to a tile and skips a frame that is already shown. It also runs in edit
 * mode, writing to the shared mesh there and to the instance mesh in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteSheetAnimationComponentCtrl : MonoBehaviour
{
	public Material material;
	public GameObject container;
	public GameObject renderPlane;
	public MeshFilter meshFilter;

	public int tilesX;
	public int tilesY;
	public int framesCount;
	public float fps;

	private float _playStartTime;
	private float _currentFrame = -1;

	void Awake()
	{
		_playStartTime = Time.time;
	}

	public void CreateRenderPlane()
	{
		if (renderPlane == null)
		{
			renderPlane = new GameObject();
			renderPlane.name = "RenderPlane";
			renderPlane.transform.SetParent(container.transform);
			renderPlane.transform.localPosition = Vector3.zero;
			renderPlane.transform.localScale = Vector3.one;
			renderPlane.AddComponent<MeshRenderer>();
			renderPlane.GetComponent<MeshRenderer>().material = material;
			meshFilter = renderPlane.AddComponent<MeshFilter>();
		}

		// The vertices are listed bottom-left, top-right, bottom-right, top-left. The UVs below
		// and in SetFrame follow that same corner order.
		Mesh m = new Mesh();
		meshFilter.mesh = m;
		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-.5f, -.5f, 0);
		vertices[1] = new Vector3(.5f, .5f, 0);
		vertices[2] = new Vector3(.5f, -.5f, 0);
		vertices[3] = new Vector3(-.5f, .5f, 0);
		m.vertices = vertices;
		int[] triangles = new int[6];
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 1;
		triangles[4] = 0;
		triangles[5] = 3;
		m.triangles = triangles;
		Vector3[] normals = new Vector3[4];
		normals[0] = -Vector3.forward;
		normals[1] = -Vector3.forward;
		normals[2] = -Vector3.forward;
		normals[3] = -Vector3.forward;
		m.normals = normals;
		Vector2[] uv = new Vector2[4];
		uv[0] = new Vector2(0, 0);
		uv[1] = new Vector2(1, 1);
		uv[2] = new Vector2(1, 0);
		uv[3] = new Vector2(0, 1);
		m.uv = uv;
	}

	void Update()
	{
		if (meshFilter == null) return;

		if (framesCount > 1)
		{
			// Example: 0.5 s at 12 fps gives frame 6, which wraps to 2 with 4 frames.
			int n = (int)((Time.time - _playStartTime) * fps);
			n %= framesCount;
			SetFrame(n);
		}
	}

	public void SetTextureSheetData(int tilesX, int tilesY, int frames, float fps)
	{
		this.tilesX = tilesX;
		this.tilesY = tilesY;
		this.framesCount = frames;
		this.fps = fps;

		SetFrame(0);
	}

	public void SetFrame(int frame)
	{
		// _currentFrame starts at -1, so the first call with any non-negative frame writes the
		// UVs.
		if (frame == _currentFrame) return;

		float w = 1.0f / tilesX;
		float h = 1.0f / tilesY;
		int posX = frame % tilesX;
		// Example: with 4 by 2 tiles, frame 5 is column 1 and row 1 from the top. It is flipped to
		// row 0 because UV y grows upward.
		int posY = frame / tilesX;
		// invert y
		posY = tilesY - posY - 1;
		Vector2[] uvs = new Vector2[]{
            new Vector2(posX * w, posY * h),
            new Vector2(posX * w, posY * h) + new Vector2(w, h),
            new Vector2(posX * w, posY * h) + new Vector2(w, 0),
            new Vector2(posX * w, posY * h) + new Vector2(0, h)
        };
		if (Application.isPlaying)
			meshFilter.mesh.uv = uvs;
		else
			meshFilter.sharedMesh.uv = uvs;

		_currentFrame = frame;
	}
}
