/*
 * Stores one relative-velocity value for a parallax layer and has no behaviour of its own.
 */
using UnityEngine;

public class ParallaxLayerCtrl : MonoBehaviour {

	public float relativeVelocity;
}
