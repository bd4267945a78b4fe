/*
 * Plays frame-by-frame sprite-sheet animations on a single four-vertex quad by rewriting its UVs
 * each frame. SetData builds the sprite group, gives each sprite set its packed atlas rect and
 * maps animation names to sprite-set indices. SetState chooses an animation and play count, and
 * Play resets timing and resizes the quad. LateUpdate then derives the frame from elapsed time and
 * SetFrame moves the UVs and the mask, gun-point and head anchors to match. Because it runs in
 * edit mode too, the quad is built in Awake and UVs go to the shared mesh outside play mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SceneItemSpriteCtrl : MonoBehaviour {

	
	public Animator Animator;
	public GameObject Mask;
	public GameObject GunPoint;
	public GameObject HeadPoint;



	/// <summary>
	/// Gets its value from the "name" field in SetData.
	/// </summary>
	public string itemName;
	public SpriteGroup spriteGroup;

	public Material material;

	public GameObject container;
	public GameObject renderPlane;
	public MeshFilter meshFilter;

	public GameObject Gun;

	[HideInInspector]
	public string[] animations;

	/// <summary>
	/// Index of the frame last drawn; -1 means nothing has been drawn since the last reset, so any
	/// real frame counts as a change.
	/// </summary>
	private int _currentFrame = -1;
	private string _currentAnimation;
	private float _playStartTime;
	/// <summary>
	/// Number of loops to play before holding the last frame; 0 loops forever.
	/// </summary>
	private int _playTimes;
	/// <summary>
	/// Counts wraps from a high frame back to a lower one. SetFrame compares it with _playTimes.
	/// </summary>
	private int _currentPlayTimes;
	private SpriteSet _currentSpriteSet;
	/// <summary>
	/// Bottom-left UV corner of the current sprite set's rect in the atlas. Every frame cell is
	/// offset from this point.
	/// </summary>
	private Vector2 _textureRectStartPos;

	private string[] _fallAnimations = new string[]{"FallBack", "FallFront" };

	public Data.State _currentState;

	public SceneItemBaseCtrl _parent;

	/// <summary>
	/// Maps an animation name to its index in spriteGroup.spriteSets. Dictionary.Add throws if two
	/// sprite sets share a name.
	/// </summary>
	private Dictionary<string, int> _animationToSpriteSetMap;



	/// <summary>
	/// Needs material and renderPlane to be set already, because it assigns the material to the
	/// plane's MeshRenderer.
	/// </summary>
	public void SetData(JSONObject data){
		itemName = data["name"].str;
		spriteGroup = new SpriteGroup(data["spriteGroup"]);
		// Animations
		animations = new string[spriteGroup.spriteSets.Length];
		for(int i = 0; i < spriteGroup.spriteSets.Length; i++){
			animations[i] = spriteGroup.spriteSets[i].name;
		}


		// "packedRects" is a flat list of floats in groups of four (x, y, width, height), one
		// group per sprite set in order. For example, 8 floats make 2 rects.
		List<float> packedRectsFloat = new List<float>();
		foreach(JSONObject rect in data["packedRects"].list){
			float rectFloat = rect.f;
			packedRectsFloat.Add(rectFloat);
		}
		float[] packedRectsArray = packedRectsFloat.ToArray();

		// Set Packed rects
		List<Rect> packedRects = new List<Rect>();
		for(int i = 0; i < packedRectsArray.Length; i += 4){
			Rect rect = new Rect(packedRectsArray[i], packedRectsArray[i + 1], packedRectsArray[i + 2], packedRectsArray[i + 3]);
			packedRects.Add(rect);
		}
		// Assigns rects by index, so the JSON must not hold more rects than there are sprite sets.
		// Any extra sprite sets keep their old rect.
		for(int i = 0; i < packedRects.Count; i++){
			spriteGroup.spriteSets[i].rect = packedRects[i];
		}

		renderPlane.GetComponent<MeshRenderer>().material = material;

		_animationToSpriteSetMap = new Dictionary<string, int>();
		for(int i = 0; i < spriteGroup.spriteSets.Length; i++){
			_animationToSpriteSetMap.Add(spriteGroup.spriteSets[i].name, i);
		}
	}


	/// <summary>
	/// Creates the render plane.
	/// </summary>

	private void _CreateRenderPlane(){
		if (container == null) {
			// Create container
			container = new GameObject ();
			container.name = "Container";
			container.transform.SetParent (this.transform);
			container.transform.localPosition = Vector3.zero;
			container.transform.localScale = Vector3.one;
		}

		if (renderPlane == null) {
			// Create Render Plane
			renderPlane = new GameObject ();
			renderPlane.name = "RenderPlane";
			renderPlane.transform.SetParent (container.transform);
			renderPlane.transform.localPosition = Vector3.zero;
			renderPlane.transform.localScale = Vector3.one;
			renderPlane.AddComponent<MeshRenderer> ();
			meshFilter = renderPlane.AddComponent<MeshFilter> ();
		}
			
		Mesh mesh = new Mesh();
		meshFilter.mesh = mesh;

		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-0.5f, -0.5f, 0);
		vertices[1] = new Vector3(0.5f, 0.5f, 0);
		vertices[2] = new Vector3(0.5f, -0.5f, 0);
		vertices[3] = new Vector3(-0.5f, 0.5f, 0);
		mesh.vertices = vertices;

		// Two triangles (0,1,2) and (1,0,3) cover the quad using the corner order of the vertices
		// above. SetFrame's UV array relies on that same corner order.
		int[] tri = new int[6];
		tri[0] = 0;
		tri[1] = 1;
		tri[2] = 2;
		tri[3] = 1;
		tri[4] = 0;
		tri[5] = 3;
		mesh.triangles = tri;

		Vector3[] normals = new Vector3[4];
		normals[0] = -Vector3.forward;
		normals[1] = -Vector3.forward;
		normals[2] = -Vector3.forward;
		normals[3] = -Vector3.forward;
		mesh.normals = normals;

		// Full 0–1 UVs are only the starting state. SetFrame narrows them to a single atlas cell.
		Vector2[] uv = new Vector2[4];
		uv[0] = new Vector2(0, 0);
		uv[1] = new Vector2(1, 1);
		uv[2] = new Vector2(1, 0);
		uv[3] = new Vector2(0, 1);
		mesh.uv = uv;
	}


	/// <summary>
	/// Plays "Run" only when a sprite group was serialized on the object. Units set up through
	/// SetData get their animation from SetState instead.
	/// </summary>
	private void Awake(){
		_CreateRenderPlane ();
		if (spriteGroup == null) {
			return;
		}
		Play ("Run", 0);
	}



	/// <summary>
	/// The fade runs on SceneController rather than on this object, so it has to be stopped there
	/// explicitly.
	/// </summary>
	private void OnDestroy(){
		if (_fadeOutCoroutine != null)
			SceneController.instance.StopCoroutine (_fadeOutCoroutine);
	}

	/// <summary>
	/// Finds the owning unit before the first SetState, which writes the head anchor onto it.
	/// </summary>
	public void Init(){
		_parent = GetComponentInParent< SceneItemBaseCtrl>();
		SetState (Data.State.IDLE);

	}


	/// <summary>
	/// Maps each state to an animation name and a play count (0 loops, 1 plays once and holds). The
	/// gun is hidden while walking or destroyed. Calling it again with the same state does not
	/// restart the animation, because Play ignores the animation that is already current.
	/// </summary>
	public virtual void SetState(Data.State state){
		_currentState = state;
		if (Gun != null) {
			Gun.SetActive (state != Data.State.DESTROYED && state != Data.State.WALK);
		}

		string animationName = "";
		switch (state) {
		case Data.State.ENTRY:
			animationName = "Entry";
			Play(animationName, 0);
			break;
		case Data.State.ATTACK:
			animationName = "Attack";
			Play (animationName, 1);
			break;
		case Data.State.WALK:
			animationName = "Run";
			Play (animationName, 0);
			break;
		case Data.State.IDLE:
			animationName = "Idle";
			Play (animationName, 0);
			break;
		case Data.State.DESTROYED:
			if (Mask != null) {
				Mask.SetActive (false);
			}
			// Boss missions always use "FallBack"; other missions pick one of the two falls at
			// random. Play swaps in the other fall when a sprite group lacks the chosen one.
			animationName = SceneController.instance.currentMissionType == Data.MissionType.BOSSES ? "FallBack" : _fallAnimations[UnityEngine.Random.Range(0, _fallAnimations.Length)];
			Play (animationName, 1);
			break;
		}

		if (HeadPoint != null && _parent != null) {
			_parent.DeadStateParticleInstantiatePosition = HeadPoint.transform;
		}

		// The Animator receives the same name as a trigger. A state with no case here sends an
		// empty trigger name.
		if (Animator != null)
			Animator.SetTrigger (animationName);
	}


	/// <summary>
	/// Rebuilds the name-to-index map when SetData was never called, for example for a sprite group
	/// that was serialized in the editor.
	/// </summary>
	private void _EnsureAnimationToSpriteSetMap(){
		if (_animationToSpriteSetMap == null) {
			_animationToSpriteSetMap = new Dictionary<string, int>();
			for (int i = 0; i < spriteGroup.spriteSets.Length; i++) {
				_animationToSpriteSetMap.Add (spriteGroup.spriteSets [i].name, i);
			}
		}
	}

	/// <summary>
	/// Play the specified animation and playTimes.
	/// </summary>
	/// <param name="animation">Animation.</param>
	/// <param name="playTimes">Play times. if 0 then loop animation until something stops it.</param>
	public void Play(string animation, int playTimes){
		// Requesting the animation that is already playing is a no-op, so its timing and loop
		// count are kept.
		if (animation == _currentAnimation)
			return;
		
		_EnsureAnimationToSpriteSetMap ();
		if (animation == "FallFront") {
			if (!_animationToSpriteSetMap.ContainsKey (animation)) {
				animation = "FallBack";
			}
		} else if (animation == "FallBack" && !_animationToSpriteSetMap.ContainsKey (animation)) {
			animation = "FallFront";
		}

		_playTimes = playTimes;
		// Set Current Animation

		int spriteSetIndex = -1;
		// Unknown animation names leave the current animation playing. Note that _playTimes has
		// already been overwritten by this point.
		if (_animationToSpriteSetMap.TryGetValue (animation, out spriteSetIndex)) {
			_currentAnimation = animation;
			_currentSpriteSet = spriteGroup.spriteSets [spriteSetIndex];
			_RefreshRenderPlane ();
			_textureRectStartPos = new Vector2 (_currentSpriteSet.rect.x, _currentSpriteSet.rect.y);
			_playStartTime = Time.time;
			// -1 makes SetFrame reset the loop counter and draw frame 0 immediately.
			SetFrame (-1);
		}
	}

	/// <summary>
	/// Sizes the quad to the trimmed sprite at 100 pixels per unit and shifts it so the trimmed
	/// area sits where it did on the untrimmed canvas. For example, originalWidth 200, posX 20 and
	/// width 100 give x = (-100 + 20 + 50) / 100 = -0.3.
	/// </summary>
	private void _RefreshRenderPlane(){
		// Scale Plane
		meshFilter.transform.localScale = new Vector3 (_currentSpriteSet.width, _currentSpriteSet.height, 100f) / 100;

		// Position Plane
		Vector3 offset = new Vector3 (_currentSpriteSet.posX, _currentSpriteSet.posY, 0f) 
			+ (new Vector3 (_currentSpriteSet.width, _currentSpriteSet.height, 0f)) / 2;
		meshFilter.transform.localPosition = (new Vector3(-_currentSpriteSet.originalWidth, -_currentSpriteSet.originalHeight, 0) / 2 + offset )/ 100;
	}

	private void LateUpdate(){
		UpdateRenderPlane ();
	}

	/// <summary>
	/// Single-frame sets are drawn once by Play's SetFrame(-1) and are not touched here.
	/// </summary>
	public void UpdateRenderPlane(){
		if (spriteGroup == null || _currentSpriteSet == null)
			return;
		if (_currentSpriteSet.frames > 1) {
			// Animate sprite
			int frame = (int)((Time.time - _playStartTime) * _currentSpriteSet.fps);
			frame %= _currentSpriteSet.frames;
			// Set Frame
			SetFrame (frame);
		}
	}


	/// <summary>
	/// Sets the frame.
	/// </summary>
	/// <param name="frame">Frame.</param>
	public void SetFrame(int frame){
		
		// Returns when the frame has not changed, so the UVs are only rewritten when a new frame
		// is due.
		if (spriteGroup == null && _currentSpriteSet == null || frame != -1 && frame == _currentFrame)
			return;

		if (frame == -1) {
			// Reset
			_ResetAnimation ();
			frame = 0;
		}
		// Going back to a lower index means the animation wrapped, which counts as one finished
		// loop.
		if (frame < _currentFrame) {
			_currentPlayTimes++;
		}
		// Check for Stop
		if (_playTimes > 0 && _currentPlayTimes >= _playTimes)
			return;
		
		
		// Refresh plane
		// UV x, y, w, h
		float xUnit = (_currentSpriteSet.rect.width / _currentSpriteSet.rows);
		float yUnit = (_currentSpriteSet.rect.height / _currentSpriteSet.columns);
		int xFrame = (frame % _currentSpriteSet.rows) ;
		int yFrame = (frame / _currentSpriteSet.rows);
		// Cells are counted from the top of the sheet, but UV y grows upward, so the row is
		// flipped. With 2 cells down, frame 5 of a 4-wide sheet is at xFrame 1, yFrame 2-1-1 = 0.
		yFrame = _currentSpriteSet.columns - yFrame - 1;
		// Generate UVs
		Vector2[] uv = new Vector2[]{
			_textureRectStartPos + new Vector2(xFrame * xUnit, yFrame * yUnit),
			_textureRectStartPos + new Vector2(xFrame * xUnit, yFrame * yUnit) + new Vector2(xUnit, yUnit),
			_textureRectStartPos + new Vector2(xFrame * xUnit, yFrame * yUnit) + new Vector2(xUnit, 0),
			_textureRectStartPos + new Vector2(xFrame * xUnit, yFrame * yUnit) + new Vector2(0, yUnit)
		};
		// Set UVs
		if (Application.isPlaying)
			meshFilter.mesh.uv = uv;
		else
			meshFilter.sharedMesh.uv = uv;
		// Set frame
		_currentFrame = frame;
		// Mask
		if (Mask != null) {
			// Forces the stored mask offset to z = -0.1 before applying it, which places the mask
			// just in front of the sprite.
			_currentSpriteSet.maskPositions [frame].z = -0.1f;
			Mask.transform.localPosition = _currentSpriteSet.maskPositions [frame];
			Mask.transform.eulerAngles = _currentSpriteSet.maskRotations[frame];
		}
		// Gun Point
		if (GunPoint != null) {
			GunPoint.transform.localPosition = _currentSpriteSet.gunPointPositions [frame];
		}

		if (HeadPoint != null) {
			HeadPoint.transform.localPosition = _currentSpriteSet.headPositions [frame];
		}
	}

	/// <summary>
	/// Returns the per-frame offset for the frame last drawn, read from the sprite set rather than
	/// from the GunPoint object.
	/// </summary>
	public Vector3 GetGunPointPosition(){
		return _currentSpriteSet.gunPointPositions [_currentFrame];
	}

	public Vector3 GetHeadPosition(){
		return _currentSpriteSet.headPositions [_currentFrame];
	}


	/// <summary>
	/// Resets the animation.
	/// </summary>
	private void _ResetAnimation(){
		_currentPlayTimes = 0;
		_currentFrame = -1;
	}


	public void WearMask(bool isTrue){
		if (Mask != null) {
			Mask.SetActive (isTrue);
		}
	}


	/// <summary>
	/// Maps the sort order to a local depth. For example, order 250 gives z = -0.25, and a higher
	/// order gets a lower z.
	/// </summary>
	public void SetSortingOrder(int sortingOrder){
		Vector3 pos = transform.localPosition;
		pos.z = -sortingOrder / 1000.0f;
		transform.localPosition = pos;
	}


	private IEnumerator _fadeOutCoroutine;


	public void FadeOut(float time){
		_fadeOutCoroutine = _FadeOut (time);
		SceneController.instance.StartCoroutine (_fadeOutCoroutine);
	}

	/// <summary>
	/// Steps the alpha down 20 times, 0.05 each time, waiting time / 20 seconds between steps. For
	/// example, time 1 waits 0.05 s per step.
	/// </summary>
	public IEnumerator _FadeOut(float time){
		float frames = 20;
		float stepTime = time / frames;
		Color color = new Color (1, 1, 1, 1);
		float alpha = 1;
		while (alpha > 0) {
			yield return new WaitForSeconds (stepTime);
			alpha -= 1f / frames; 
			color.a = alpha;
			SetColor (color);
		}

	}

	/// <summary>
	/// Skips inactive objects. The new colour array starts at all-zero colours, so adding the
	/// colour just stores it on every vertex.
	/// </summary>
	public void SetColor(Color color){
		if (!this.gameObject.activeInHierarchy) {
			return;
		}
		Mesh mesh = meshFilter.mesh;
		Color[] newColors = new Color[mesh.vertices.Length];
		for (int i = 0; i < newColors.Length; i++) {
			newColors[i] += color;
		}
		mesh.colors = newColors;
	}
}
