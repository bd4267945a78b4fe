/*
 * Plays a sprite-sheet animation on a RawImage by moving its uvRect to one grid tile per frame,
 * timed from Awake. ExecuteInEditMode makes it run in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UISpriteAnimationCtrl : MonoBehaviour {

	[SerializeField]
	public int tilesX;
	public int tilesY;
	public int framesCount;
	public float fps;
	public RawImage image;

	/// <summary>
	/// Starts at -1 so that the first SetFrame call always applies.
	/// </summary>
	float currentFrame = -1;
	float playStartTime;

	void Awake () {
		image = GetComponent <RawImage>();
		playStartTime = Time.time;
	}

	void Update () {

		if (image == null) return;
		if (image.texture == null) return;
	
		if (framesCount > 1) {
			// The frame is elapsed seconds times fps, wrapped by framesCount. With one frame or
			// none, Update never changes the tile.
			int frame = (int)((Time.time - playStartTime) * fps);
			frame = frame % framesCount;
			SetFrame(frame);
		}
	}

	public void SetFrame (int frame) {
		if (frame == currentFrame) {
			return;
		}
		
		float tileWidth  = 1f / tilesX;
		float tileHeight = 1f / tilesY;
		int x = frame % tilesX;
		int y = frame / tilesX;
		// Rows are flipped because UV y grows upward. With tilesX 4 and tilesY 2, frame 5 gives
		// column 1 and row 1, which flips to 0, so uvRect is (0.25, 0, 0.25, 0.5).
		y = tilesY - y - 1;

		Rect rect = new Rect(x * tileWidth, y * tileHeight, tileWidth, tileHeight);
		image.uvRect = rect;
		
		// Store current frame so that no recalculations take place.
		currentFrame = frame;
	}
}
