/*
 * Shows pooled floating text with an optional icon. Each SetData resets its scale and schedules
 * its return to the scene controller after the given time.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class RaisingTextPrefabCtrl : SceneItemUICtrl
{
    public TextMeshPro Text;
    public SpriteRenderer Icon;


    public void SetData(string text, Color color, string iconName, float time)
    {
        Text.text = text;
        Text.color = color;
        // A null icon name hides the icon and leaves its sprite untouched.
        Icon.gameObject.SetActive(iconName != null);
        if (iconName != null)
        {
            Icon.sprite = UIController.instance.GetSpriteByName(iconName);
        }

        // Resets any enlargement left by a previous use, so SetAsBigger only takes effect when
        // called after SetData.
        Text.transform.localScale = Vector3.one;

        // Run on the scene controller, so the timed return keeps going even if this object is
        // deactivated first.
        SceneController.instance.StartCoroutine(_Return(time));
    }


    private IEnumerator _Return(float time)
    {
        yield return new WaitForSeconds(time);

        SceneController.instance.ReturnSceneItemUI(this);
    }


    public void SetAsBigger()
    {
        Text.transform.localScale = 1.5f * Vector3.one;
    }
}
