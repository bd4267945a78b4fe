/*
 * Keeps background layers in parallax with the camera. Init records each layer's starting x, and
 * UpdateParallaxEffect, which needs Init first, offsets it by the camera's x.
 */
using UnityEngine;

public class StageItemBgPrefabCtrl : MonoBehaviour
{
    public ParallaxLayerCtrl[] ParallaxLayers;
	public DynamicsHelperCtrl dynamicsHelper;
    private float[] _parallaxLayersInitialPositions;

    public void Init()
    {
		_parallaxLayersInitialPositions = new float[ParallaxLayers.Length];
        for (int i = 0; i < ParallaxLayers.Length; i++)
        {
			if (ParallaxLayers[i] != null)
			{
				_parallaxLayersInitialPositions[i] = ParallaxLayers[i].transform.position.x;
			}
        }
    }

    public void UpdateParallaxEffect()
    {
        for (int i = 0; i < ParallaxLayers.Length; i++)
        {
            if (ParallaxLayers[i] == null 
                || !ParallaxLayers[i].gameObject.activeSelf)
            {
                continue;
            }

            Vector3 pos = ParallaxLayers[i].transform.position;
            // A relativeVelocity of 1 pins the layer in place, and 0 moves it with the camera.
            // With 0.75 and the camera at 8, a layer starting at 2 sits at 4.
            pos.x = _parallaxLayersInitialPositions[i] + Camera.main.gameObject.transform.position.x * (1 - ParallaxLayers[i].relativeVelocity);
            ParallaxLayers[i].transform.position = pos;
        }
    }
}
