/*
 * Builds and manages an item's visuals. Init takes a sprite or armature instance from
 * SceneController by the names in itemData, places it in RenderContainer, offsets it randomly,
 * mirrors enemies and sets the idle state. Later state changes, masks, depth and fading are
 * forwarded to whichever instance exists. Unload returns the instance to SceneController and stops
 * a pending fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneItemRenderHelperCtrl : MonoBehaviour
{
    /// <summary>
    /// Base order to which the y-based part from _RandomizePosition is added.
    /// </summary>
    public const int sortingOrderStartIndex = 20;

    // Properties
    public Transform RenderContainer = null;
    public SceneItemPrefabCtrl prefabInstance = null;
    public SceneItemSpriteCtrl spriteInstance = null;
    public float randomPosX = 0.0f;
    public float randomPosY = 0.0f;

    // Parameters
    private float _randomYPosParameter = 0.4f;

    // Private
    private SceneItemBaseCtrl _parent = null;
    private Data.State _currentState;

    public int sortingOrder;
    /// <summary>
    /// Held so FadeOut and Unload can stop a pending fade.
    /// </summary>
    private IEnumerator _fadeOutCoroutine = null;

    /* ==============================
     * INIT
     * ============================== */

    public void SetParent(SceneItemBaseCtrl parent)
    {
        // _parent must be set before Init, which reads its itemData and isEnemy.
        _parent = parent;

        Init();
    }

    public void Init()
    {
        RenderContainer.gameObject.SetActive(true);

        // A sprite name takes precedence; with neither name set, no visual is created.
        if(_parent.itemData.renderData.prefabSpriteName != null)
        {
            spriteInstance = SceneController.instance.GetSceneItemSpriteByName(_parent.itemData.renderData.prefabSpriteName);
            spriteInstance.transform.SetParent(RenderContainer.transform);
            spriteInstance.transform.localPosition = Vector3.zero;
            spriteInstance.transform.localScale = Vector3.one;
            spriteInstance.Init();
        }
        else if(_parent.itemData.renderData.armaturePrefabName != null)
        {
            prefabInstance = SceneController.instance.GetSceneItemPrefabByName(_parent.itemData.renderData.armaturePrefabName);
            prefabInstance.transform.SetParent(RenderContainer.transform);
            prefabInstance.transform.localPosition = Vector3.zero;
            prefabInstance.transform.localScale = Vector3.one;
            prefabInstance.Init();
            // Sprite set 0 is used for user units and 1 for enemies.
            prefabInstance.ChangeSprites(_parent.isEnemy ? 1 : 0);
        }

        // Runs after the instance exists so the depth can be applied to it.
        _RandomizePosition();

        Flip(_parent.isEnemy);

        SetState(Data.State.IDLE);
    }

    public void Unload()
    {
        // Clear instances
        if(spriteInstance != null)
        {
            // The references are cleared below so later calls do not touch returned instances.
            SceneController.instance.ReturnSceneItemSprite(spriteInstance);
        }

        if(prefabInstance != null)
        {
            SceneController.instance.ReturnSceneItemPrefab(prefabInstance);
        }

        if(_fadeOutCoroutine != null)
        {
            StopCoroutine(_fadeOutCoroutine);
        }

        spriteInstance = null;
        prefabInstance = null;
    }

    /* ==============================
     * MONOBEHAVIOUR
     * ============================== */

    public void Update()
    {
        
    }

    /* ==============================
     * SETTERS && GETTERS
     * ============================== */

    public void SetState(Data.State state)
    {
        _currentState = state;

        // Only one instance is driven, with the sprite checked first.
        if(spriteInstance != null && spriteInstance.gameObject != null)
        {
            spriteInstance.SetState(state);
        }
        else if(prefabInstance != null && prefabInstance.gameObject != null)
        {
            prefabInstance.SetState(state);
        }

        // Machine gun
        if(_parent.itemData.itemId == (int)Data.SceneItemIDs.MACHINEGUNGUY)
        {
            // The machine gunner's gun child also follows the state.
            MachineGunCtrl machineGun = GetComponentInChildren<MachineGunCtrl>();
            if(machineGun != null)
            {
                machineGun.SetState(state);
            }
        }
    } 

    public Data.State GetCurrentState()
    {
        return _currentState;
    }

    public void ResetAnimation()
    {
    }

    public void Flip(bool isTrue)
    {
        // Enemies mirror the whole item, helpers included, by flipping its x scale.
        _parent.transform.localScale = new Vector3(isTrue ? -1.0f : 1.0f, 1.0f, 1.0f);
    }

    public void WearMask(bool isTrue)
    {
        if(spriteInstance != null)
        {
            spriteInstance.WearMask(isTrue);
            return;
        }
        else if(prefabInstance != null)
        {
            prefabInstance.WearMask(isTrue);
        }
    }

    private void _RandomizePosition()
    {
        if(_parent.itemData.renderData.randomizePosition == true)
        {
            randomPosX = Random.Range(-0.05f, 0.05f);
            randomPosY = Random.Range(-_randomYPosParameter, _randomYPosParameter);

            // Money bonus
            if(_parent.itemData.itemId == (int)Data.SceneItemIDs.MONEY_BONUS_ITEM)
            {
                // The money bonus and the sniper get a fixed y instead of the random one.
                randomPosY = 0;
            }

            if(_parent.itemData.itemId == (int)Data.SceneItemIDs.SNIPER)
            {
                randomPosY = -0.2f;
            }

            RenderContainer.localPosition = new Vector3(randomPosX, randomPosY);
        }

        // Lower units draw in front: order = 20 + (0.4 - y) * 1000, so y -0.2 gives 620 and y 0.4
        // gives 20. Without randomizing, the container's current local y is used.
        sortingOrder = sortingOrderStartIndex + (int)((_randomYPosParameter -_parent.RenderHelper.RenderContainer.localPosition.y) * 1000.0f);
        SetSortingOrder(sortingOrder);
    }

    public void SetSortingOrder(int sortingOrder)
    {
        if(spriteInstance != null)
        {
            spriteInstance.SetSortingOrder(this.sortingOrder);
            return;
        }
        else if(prefabInstance != null)
        {
            prefabInstance.SetSortingOrder(this.sortingOrder);
        }
    }

    public void SetRandomizedPosition(float posX, float posY)
    {
        randomPosX = posX;
        randomPosY = posY;

        RenderContainer.localPosition = new Vector3(randomPosX, randomPosY);
        // Here the order uses the container's world y with 0.2 as the reference.
        sortingOrder = sortingOrderStartIndex + (int)((0.2f -RenderContainer.position.y) * 1000.0f);
        SetSortingOrder(sortingOrder);
    }

    public void FadeOut(float time)
    {
        // Restarting cancels an earlier pending fade.
        if(_fadeOutCoroutine != null)
        {
            StopCoroutine(_fadeOutCoroutine);
        }

        _fadeOutCoroutine = _FadeOut(time);
        StartCoroutine(_fadeOutCoroutine);
    }

    private IEnumerator _FadeOut(float time)
    {
        // The body stays fully visible for 8 seconds before the fade, and only sprite instances
        // are faded.
        yield return new WaitForSeconds(8.0f);

        if(spriteInstance != null)
        {
            spriteInstance.FadeOut(time);
        }
    }    
}
