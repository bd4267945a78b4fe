/*
 * Stores one animation's frames and packs them into a single sheet: Pack trims all frames to the
 * shared bounding box of non-transparent pixels and lays them out left to right, top to bottom,
 * with spacing around each cell. It also turns the seven floats per frame in parameters into mask,
 * gun point and head offsets. The texture constructor takes frames straight from rendering, while
 * the JSON constructor rebuilds only the metadata without textures, so only the first can be
 * packed.
 */
using UnityEngine;

[System.Serializable]
public class SpriteSet {
	public string name;
	public Texture2D[] textures;
	public int originalWidth;
	public int originalHeight;
	public int posX;
	public int posY;
	public int width;
	public int height;
	public int frames;
	/// <summary>
	/// rows is the number of cells per horizontal line of the sheet, and columns is the number of
	/// lines; see Pack.
	/// </summary>
	public int rows = 2;
	public int columns = 2;
	/// <summary>
	/// Gap in pixels on each side of a cell; it is not written to JSON, so a set loaded from JSON
	/// always has 5.
	/// </summary>
	public int spacing = 5;
	public float fps = 12;

	public float[] parameters;
	public Vector3[] maskPositions;
	public Vector3[] maskRotations;
	public Vector3[] gunPointPositions;
	public Vector3[] headPositions;

	public Rect rect;

	public Texture2D packedTexture;

	public JSONObject GetJsonData(){
		JSONObject result = new JSONObject ();
		result.AddField ("name", name);
		result.AddField ("originalWidth", originalWidth);
		result.AddField ("originalHeight", originalHeight);
		result.AddField ("posX", posX);
		result.AddField ("posY", posY);
		result.AddField ("width", width);
		result.AddField ("height", height);
		result.AddField ("frames", frames);
		result.AddField ("rows", rows);
		result.AddField ("columns", columns);
		result.AddField ("fps", fps);

		JSONObject parametersJSONObject = new JSONObject (JSONObject.Type.ARRAY);
		foreach (float parameter in parameters) {
			parametersJSONObject.Add (parameter);
		}
		result.AddField ("parameters", parametersJSONObject);

		return result;
	}

	public SpriteSet(string name, Texture2D[] textures, int numberOfRows, int fps,float[] parameters){
		this.name = name;
		this.textures = textures;
		this.fps = fps;
		this.frames = textures.Length;
		this.rows = numberOfRows;
		// Example: 20 textures and 5 rows give columns = ceil(20 / 5) = 4; 21 textures would give
		// 5.
		this.columns = Mathf.CeilToInt ((float)this.textures.Length / numberOfRows);
		this.parameters = parameters;

		_InitPositions ();
	}

	public SpriteSet(JSONObject data){
		this.name = data ["name"].str;

		this.originalWidth = (int)data ["originalWidth"].n;
		this.originalHeight = (int)data ["originalHeight"].n;
		this.posX = (int)data ["posX"].n;
		this.posY = (int)data ["posY"].n;
		this.width = (int)data ["width"].n;
		this.height = (int)data ["height"].n;
		this.frames = (int)data ["frames"].n;
		this.rows = (int)data ["rows"].n;
		this.columns = (int)data ["columns"].n;
		this.fps = (int)data ["fps"].n;

		// parameters must hold at least 7 floats per frame, or _InitPositions indexes past its
		// end.
		this.parameters = new float[data ["parameters"].list.Count];
		int index = 0;
		foreach (JSONObject obj in data ["parameters"].list) {
			this.parameters[index] = obj.f;
			index++;
		}

		_InitPositions ();
	}

	void _InitPositions(){
		maskPositions = new Vector3[frames];
		maskRotations = new Vector3[frames];
		gunPointPositions = new Vector3[frames];
		headPositions = new Vector3[frames];
		for (int i = 0; i < frames; i++) {
			// Each offset is the stored screen position minus half of originalWidth on both axes,
			// divided by 100; for example, originalWidth 256 and mask (140, 90) give (0.12, -0.38,
			// 0).
			maskPositions [i] = ((new Vector3 (-originalWidth / 2f, -originalWidth / 2f, 0) + new Vector3 (parameters [i * 7 + 0], parameters [i * 7 + 1], 0))) / 100f;
			maskRotations [i] = new Vector3 (0, 0, parameters [i * 7 + 2]);

			gunPointPositions[i] = ((new Vector3 (-originalWidth / 2f, -originalWidth / 2f, 0) + new Vector3 (parameters [i * 7 + 3], parameters [i * 7 + 4], 0))) / 100f;
			headPositions[i] = ((new Vector3 (-originalWidth / 2f, -originalWidth / 2f, 0) + new Vector3 (parameters [i * 7 + 5], parameters [i * 7 + 6], 0))) / 100f;

		}
	}

	public void Clear(){
		this.textures = null;
	}

	public void Pack(){
		// An empty set, or one whose first frame is null, is left without a packedTexture, and the
		// atlas then skips it.
		if (this.textures == null) {
			return;
		}
		if (this.textures.Length == 0) {
			return;
		}
		if (this.textures [0] == null) {
			return;
		}

		Rect rect = _CalculateContainingRect ();
		int cropWidth = (int)rect.width;
		int cropHeight = (int)rect.height;
		// The width holds rows cells and the height holds columns cells, each padded by spacing on
		// both sides: a 100×120 crop with 5 rows, 4 columns and spacing 5 gives 550×520.
		packedTexture = new Texture2D (cropWidth * rows + (2 * rows) * spacing, cropHeight * columns + (2 * columns) * spacing);
		// The locals above hold the crop size; these fields take the full size of the first frame
		// instead, with posX and posY set to the crop origin.
		this.originalWidth = this.textures [0].width;
		this.originalHeight = this.textures [0].height;
		this.posX = (int)rect.x;
		this.posY = (int)rect.y;
		this.width = cropWidth;
		this.height = cropHeight;
		_InitPositions ();
		// Clears every pixel to transparent so padding and unused cells carry nothing from the new
		// texture.
		for (int i = 0; i < packedTexture.width; i++) {
			for (int j = 0; j < packedTexture.height; j++) {
				packedTexture.SetPixel (i, j, new Color (0, 0, 0, 0));
			}
		}

		int posX = spacing;
		// Filling starts at the top-left cell; continuing the example, the first cell sits at (5,
		// 395), and each step moves 110 pixels right, wrapping 130 pixels down after five cells.
		int posY = packedTexture.height - (cropHeight + spacing);
		int cellsInLine = 0;
		for (int frame = 0; frame < textures.Length; frame++) {
			if (cellsInLine == rows) {
				cellsInLine = 0;
				posX = spacing;
				posY -= cropHeight + (2 * spacing);
			}

			Texture2D texture = textures [frame];
			// A null frame takes no cell, so later frames shift into its place.
			if (texture != null) {
				packedTexture.SetPixels (posX, posY, cropWidth, cropHeight, texture.GetPixels ((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
				posX += cropWidth + (2 * spacing);
				cellsInLine++;
			}
		}
		packedTexture.Apply ();
	}

	private Rect _CalculateContainingRect(){
		int minX = 999999;
		int maxX = -999999;
		int minY = 999999;
		int maxY = -999999;
		// Unions the bounding boxes of pixels with non-zero alpha across all non-null frames.
		for (int i = 0; i < textures.Length; i++) {
			var texture = textures [i];
			if (texture == null) {
				continue;
			}

			int _minX = texture.width - 1;
			int _maxX = 0;
			int _minY = texture.height - 1;
			int _maxY = 0;
			for (int x = 0; x < texture.width; x++) {
				for (int y = 0; y < texture.height; y++) {
					if (texture.GetPixel (x, y).a != 0) {
						if (x < _minX) {
							_minX = x;
						}
						if (x > _maxX) {
							_maxX = x;
						}
						if (y < _minY) {
							_minY = y;
						}
						if (y > _maxY) {
							_maxY = y;
						}
					}
				}
			}

			if (_minX < minX) {
				minX = _minX;
			}
			if (_maxX > maxX) {
				maxX = _maxX;
			}
			if (_minY < minY) {
				minY = _minY;
			}
			if (_maxY > maxY) {
				maxY = _maxY;
			}
		}

		return new Rect (minX, minY, maxX - minX + 1, maxY - minY + 1);
	}

	private void _CropImages(Rect rect){
		for (int i = 0; i < textures.Length; i++) {
			int width = (int)rect.width;
			int height = (int)rect.height;
			
			Texture2D texture = textures[i];
			Texture2D result = new Texture2D (width, height);
			Color[] pixels = texture.GetPixels ((int)rect.x, (int)rect.y, width, height);
			result.SetPixels (pixels);
			result.Apply ();

			textures [i] = result;
		}
	}
}
