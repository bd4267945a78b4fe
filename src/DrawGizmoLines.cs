/*
 * Draws yellow editor gizmo lines joining each child's position to the next child's, in order.
 */
using UnityEngine;

public class DrawGizmoLines : MonoBehaviour
{
	void OnDrawGizmos()
	{
		for (var i = 0; i < transform.childCount - 1; i++)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.GetChild(i).position, transform.GetChild(i + 1).position);
		}
	}
}
