/*
 * Shows the frame rate in a UI text and refreshes it every `frequency` seconds from an endless
 * coroutine started in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour {

    public Text FPS;
	internal float frequency = 0.5f;
	internal int framesPerSec;  

    void Start()
    {
        StartCoroutine(updateFPS());
    }

    IEnumerator updateFPS() {
        while (true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Elapsed real time is used for the division. For example, 30 frames over 0.5 seconds
            // rounds to 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            framesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            FPS.text = framesPerSec.ToString();
        }
    }
}
