/*
 * Replaces the mesh look of each direct child attachment with a sprite. When a sprite in the list
 * shares the child's name, a "Sprite" child with a SpriteRenderer is added and the attachment's
 * MeshRenderer is hidden. RefreshOrder then sets one sorting order on every SpriteRenderer below,
 * inactive ones included.
 */
using UnityEngine;

public class ArmatureOptimizer : MonoBehaviour
{
	public Sprite[] sprites;
	public int orderInLayer;

	public void Optimize()
	{
		foreach (Transform attachment in transform)
		{
			Sprite sprite = GetSprite(attachment.name);

			if(sprite != null)
			{
				GameObject container = new GameObject
				{
					name = "Sprite",
					transform = {
					parent = attachment,
					localPosition = Vector3.zero,
					localScale = Vector3.one,
					localEulerAngles = Vector3.zero
				}
				};

				MeshRenderer meshRenderer = attachment.GetComponent<MeshRenderer>();

				if(meshRenderer != null)
					meshRenderer.enabled = false;

				SpriteRenderer spriteRenderer = container.AddComponent<SpriteRenderer>();
				
				spriteRenderer.sprite = sprite;
			}
		}
	}

	public Sprite GetSprite(string name)
	{
		foreach(Sprite sprite in sprites)
		{
			if(sprite.name == name)
			{
				return sprite;
			}
		}
		// Returns the first name match, or null, which leaves unmatched attachments as they are.
		return null;
	}

	public void RefreshOrder()
	{
		foreach(SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer>(true))
		{
			renderer.sortingOrder = orderInLayer;
		}
	}
}
