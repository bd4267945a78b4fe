/*
 * Merges the packed sheets of a sprite group into one atlas texture with Unity's
 * Texture2D.PackTextures, then writes it as a PNG plus a JSON file holding the group data and the
 * packed rectangles.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[System.Serializable]
public class Atlas {
	public string name;
	public SpriteGroup spriteGroup;
	public Texture2D texture;
	public Rect[] packedRects;

	public float maxCompressionAllowed = 0.8f;
	/// <summary>
	/// Maps each packed sheet to its index in spriteGroup.spriteSets; sets without a sheet are left
	/// out, so rect indexes can differ from set indexes.
	/// </summary>
	public Dictionary<Texture2D,int> textureIndexMap;

	public JSONObject GetJSONData(){
		JSONObject result = new JSONObject ();
		result.AddField ("name", name);
		result.AddField ("spriteGroup", spriteGroup.GetJsonData ());

		JSONObject rectsJSONObject = new JSONObject (JSONObject.Type.ARRAY);
		for (int i = 0; i < packedRects.Length; i++) {
			rectsJSONObject.Add (packedRects [i].x);
			rectsJSONObject.Add (packedRects [i].y);
			rectsJSONObject.Add (packedRects [i].width);
			rectsJSONObject.Add (packedRects [i].height);
		}
		result.AddField ("packedRects", rectsJSONObject);
		return result;
	}

	public Atlas(SpriteGroup spriteGroup){
		this.name = spriteGroup.name;
		this.spriteGroup = spriteGroup;
	}

	public void PackTextures(){
		this.textureIndexMap = new Dictionary<Texture2D,int> ();
		var texturesList = new List<Texture2D> ();
		for (int i = 0; i < spriteGroup.spriteSets.Length; i++) {
			var set = spriteGroup.spriteSets [i];
			if (set.packedTexture != null) {
				texturesList.Add (set.packedTexture);
				this.textureIndexMap.Add (set.packedTexture, i);
			}
		}
		Texture2D[] textures = texturesList.ToArray ();

		this.texture = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		this.texture.filterMode = FilterMode.Point;
		// Uses padding 2 and an atlas of at most 2048 pixels per side; the returned rects are in
		// 0–1 texture units, one per input, in input order.
		this.packedRects = this.texture.PackTextures (textures, 2, 2048);
		for (int i = 0; i < packedRects.Length; i++) {
			var rect = packedRects [i];
			// Ratio of placed size to original size: a rect width of 0.25 in a 2048 atlas for a
			// 640-pixel sheet gives 0.8, which logs and ends the check.
			var x = rect.width * this.texture.width / textures [i].width;
			var y = rect.height * this.texture.height / textures [i].height;
			if (x <= maxCompressionAllowed || y < maxCompressionAllowed) {
				Debug.Log ("filled");
				return;
			}
		}
	}

	public void Write(){
		byte[] bytes = this.texture.EncodeToPNG ();
		// One folder per group name under StreamingAssets; both files are overwritten on each
		// write.
		var dirPath = Application.streamingAssetsPath + "/" + name;
		if (!Directory.Exists (dirPath)) {
			Directory.CreateDirectory (dirPath);
		}
		File.WriteAllBytes (dirPath + "/Texture.png", bytes);
		File.WriteAllText (dirPath + "/TextureData.json", GetJSONData ().ToString());
	}
}
