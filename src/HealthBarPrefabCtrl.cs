/*
 * Draws one scene item's health bar. SetData binds the item, colours the fill by side and redraws
 * it. Refresh sets the fill width from the health share, and Return gives the bar back to the
 * scene controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class HealthBarPrefabCtrl : SceneItemUICtrl
{
    public SpriteRenderer FillerSpriteRenderer;
    public float fillerFullWidth;
    public Color enemyColor;
    public Color userColor;

    private SceneItemBaseCtrl _parent;


    public void SetData(SceneItemBaseCtrl parent)
    {
        _parent = parent;
        FillerSpriteRenderer.color = parent.isEnemy ? enemyColor : userColor;
        this.Refresh();
    }


    public void Refresh()
    {
        if (_parent != null)
        {
            // Current health over the item's maximum, e.g. 30 of 120 gives 0.25, so a full width
            // of 2 becomes 0.5.
            float normalized = (float)_parent.healthPoints / _parent.itemData.healthPoints;
            var tmpSize = FillerSpriteRenderer.size;
            tmpSize.x = normalized * fillerFullWidth;
            FillerSpriteRenderer.size = tmpSize;
        }
    }


    public void Return()
    {
        SceneController.instance.ReturnSceneItemUI(this);
    }

}
