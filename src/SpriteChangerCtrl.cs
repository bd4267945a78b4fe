/*
 * Shows the sprite at a given index; an index past the array's end is ignored.
 */
using UnityEngine;

public class SpriteChangerCtrl : MonoBehaviour
{
	public Sprite[] sprites;
	public SpriteRenderer spriteRenderer;

	public void ChangeSprite(int index)
	{
		if(sprites != null && sprites.Length > index)
		{
			spriteRenderer.sprite = sprites[index];
		}
	}
}
