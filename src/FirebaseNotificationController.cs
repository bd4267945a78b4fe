/*
 * Empty component: its Start method runs with no effect on the scene.
 */
using UnityEngine;

public class FirebaseNotificationController : MonoBehaviour
{
	public void Start()
	{
	}
}
