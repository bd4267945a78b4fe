/*
 * Empty MonoBehaviour base shared by the health bar and floating text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class SceneItemUICtrl : MonoBehaviour
{
    private void Start()
    {

    }


    private void Update()
    {

    }
}
