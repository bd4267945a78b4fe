/*
 * Holds the packed sprite sets of one character, growing its array as sets are added, and converts
 * to and from JSON using the same field names.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpriteGroup {
	public string name;
	public SpriteSet[] spriteSets;

	/// <summary>
	/// spriteSets is null until the first AddSpriteSet call, so at least one set must be added
	/// before this is called.
	/// </summary>
	public JSONObject GetJsonData(){
		JSONObject result = new JSONObject ();
		result.AddField ("name", name);

		JSONObject spriteSetsJSONObject = new JSONObject (JSONObject.Type.ARRAY);
		foreach (SpriteSet spriteSet in spriteSets) {
			spriteSetsJSONObject.Add (spriteSet.GetJsonData ());
		}
		result.AddField ("spriteSets", spriteSetsJSONObject);

		return result;
	}

	public SpriteGroup(string name){
		this.name = name;
	}

	public SpriteGroup(JSONObject data){
		this.name = data ["name"].str;

		spriteSets = new SpriteSet[data ["spriteSets"].list.Count];

		int index = 0;
		foreach (JSONObject obj in data ["spriteSets"].list) {
			var spriteSet = new SpriteSet (obj);
			spriteSets [index] = spriteSet;
			index++;
		}
	}

	/// <summary>
	/// Packs the new set first, then rebuilds the array with it appended, keeping the earlier sets
	/// in order.
	/// </summary>
	public void AddSpriteSet(string name, Texture2D[] textures, int numberOfRows, int fps, float[] parameters){
		var set = new SpriteSet (name, textures, numberOfRows, fps,parameters);
		set.Pack ();

		var spriteSetList = new List<SpriteSet> ();
		if (this.spriteSets != null) {
			for (int i = 0; i < this.spriteSets.Length; i++) {
				spriteSetList.Add (spriteSets[i]);
			}
		}
		spriteSetList.Add (set);

		this.spriteSets = spriteSetList.ToArray ();
	}
}
