/// <summary>
/// Compose texture from render layer and save to StreamingAssets folder.
/// </summary>

using UnityEngine;
using System.Collections;

public class SpriteSheetComposer : MonoBehaviour {
	public Camera Rendercamera;
	public SceneItemPrefabCtrl Prefab;
	public string[] animations;
	public int framesCount;
	public Atlas atlas;

	/// <summary>
	/// Composition starts from Awake, but the first render happens only after the first wait, so
	/// RenderCameraCtrl.instance has until then to be set.
	/// </summary>
	void Awake(){
		ComposeSprite ();
	}

	public void ComposeSprite(){
		StartCoroutine (_ComposeSprite());
	}

	IEnumerator _ComposeSprite(){
		// A hidden mask stays out of the rendered frames, while its position is still recorded for
		// each frame.
		Prefab.Mask.SetActive (false);
		SpriteGroup spriteGroup = new SpriteGroup (Prefab.name);

		// With timeScale at 0, the armature holds the pose set by GotoAndPlayByProgress for each
		// capture.
		Prefab.Armature.animation.timeScale = 0;

		for (int i = 0; i < animations.Length; i++) {
			// Names missing from the armature are skipped without any message.
			if (Prefab.Armature.animation.animations.ContainsKey (animations [i])) {
				Texture2D[] textures = new Texture2D[framesCount];
				float[] parameters = new float[framesCount*7];

				string anim = animations[i];
				for (int frame = 0; frame < framesCount; frame++) {
					yield return new WaitForSeconds (0.01f);
					// Progress runs as frame/framesCount; for example, 20 frames give 0, 0.05 …
					// 0.95, never reaching 1.
					float percentDone = (float)frame / framesCount;
					Prefab.Armature.animation.GotoAndPlayByProgress (anim, percentDone, -1);

					textures [frame] = RenderCameraCtrl.instance.Render ();

					Vector3 maskPos = Rendercamera.WorldToScreenPoint(Prefab.Mask.transform.position);
					Vector3 gunPointPos = Rendercamera.WorldToScreenPoint(Prefab.GunPoint.transform.position);
					Vector3 headPos = Rendercamera.WorldToScreenPoint(Prefab.DeadStateParticleInstantiatePosition.transform.position);
					// Seven floats per frame: mask x and y, mask z rotation, gun point x and y,
					// head x and y, with positions in Rendercamera screen pixels; SpriteSet reads
					// this same layout.
					parameters [frame * 7 + 0] = maskPos.x;
					parameters [frame * 7 + 1] = maskPos.y;
					parameters [frame * 7 + 2] = Prefab.Mask.transform.eulerAngles.z;
					parameters [frame * 7 + 3] = gunPointPos.x;
					parameters [frame * 7 + 4] = gunPointPos.y;
					parameters [frame * 7 + 5] = headPos.x;
					parameters [frame * 7 + 6] = headPos.y;
				}

				// The cast truncates: 20 frames over a 1.5 s animation give 13 fps.
				int fps = (int)(framesCount / Prefab.Armature.animation.animations [anim].duration);
				// Five rows means five frames per horizontal line of the sheet.
				spriteGroup.AddSpriteSet(anim,textures, 5,fps,parameters);
			}
		}

		atlas = new Atlas (spriteGroup);
		atlas.PackTextures ();
		atlas.Write ();
	}
}
