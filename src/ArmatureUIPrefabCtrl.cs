/*
 * Loops a DragonBones armature through random animations from the list, switching every 3 to 5
 * whole seconds while the object is active.
 */
using System.Collections;
using UnityEngine;


public class ArmatureUIPrefabCtrl : MonoBehaviour {
    public int itemId;
    
    public DragonBones.UnityArmatureComponent Armature;

    public string[] animations = new string[] { "Idle", "Attack", "Run" };

    IEnumerator _coroutine;
    void OnEnable() {
        Play();
    }

    public void Play() {
        if (_coroutine != null) {
            StopCoroutine(_coroutine);
        }

        _coroutine = _Play();

        StartCoroutine(_coroutine);
    }

    IEnumerator _Play() {
        yield return new WaitForEndOfFrame();

        if (Armature != null) {
            Armature.animation.Play(animations[Random.Range(0, animations.Length)], -1);
        }

        yield return new WaitForSeconds(Random.Range(3, 6));
        // Play stops this running coroutine and starts a fresh cycle; deactivating the GameObject
        // stops it, and OnEnable starts it again.
        Play();
    }
}
