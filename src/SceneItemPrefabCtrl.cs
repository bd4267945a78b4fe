/*
 * Shows one item through either a DragonBones armature or a main sprite, turning game states into
 * animations, sprite swaps and object toggles. SceneItemRenderHelperCtrl parents it under an item
 * and calls Init, which finds the owning SceneItemBaseCtrl. SetState then reads that item's data,
 * so Init must come first.
 */
using DragonBones;
using UnityEngine;

public class SceneItemPrefabCtrl : MonoBehaviour
{
    // Public
    public UnityArmatureComponent Armature = null;
    public SpriteRenderer MainSprite = null;
    public GameObject Mask = null;
    public GameObject Gun = null; // Cannon
    public GameObject GunPoint = null;
    /// <summary>
    /// Active in every state except DESTROYED; must not be null, because SetState loops over it.
    /// </summary>
    public GameObject[] ExtraObjects = null;
    /// <summary>
    /// Passed to the owning item whenever SetState reaches its end, for the dead-state particle.
    /// </summary>
    public Transform DeadStateParticleInstantiatePosition = null;
    
    public Sprite DestroyedStateSprite = null;

    // Animations
    private string[] _fallAnimations = new string[] { "FallBack", "FallFront" };

    // Private
    public SceneItemBaseCtrl _parent = null;
    public Data.State _currentState;

    /* ==============================
     * INIT
     * ============================== */

    public virtual void Init()
    {
        // The object must already sit under a SceneItemBaseCtrl.
        _parent = GetComponentInParent<SceneItemBaseCtrl>();

        SetState(Data.State.IDLE);
    }

    /* ==============================
     * SETTERS
     * ============================== */

    public virtual void SetState(Data.State state)
    {
        _currentState = state;

        if(state == Data.State.DESTROYED && MainSprite != null)
        {
            MainSprite.sprite = DestroyedStateSprite;
        }

        if(state == Data.State.DESTROYED && Gun != null)
        {
            Gun.SetActive(false);
        }

        foreach(GameObject curExtraObject in ExtraObjects)
        {
            curExtraObject.SetActive(state != Data.State.DESTROYED);
        }

        if(Armature != null) // Mission item (building)
        {
            // Destroyed items that unload after death, and the two towers, hide the armature;
            // the armature is shown again in other states.
            if(_parent.itemData.destroyAfterKill && state == Data.State.DESTROYED)
            {
                Armature.gameObject.SetActive(false);
            }
            else
            {
                Armature.gameObject.SetActive(true);
            }

            // MG tower && sniper tower
            if(state == Data.State.DESTROYED)
            {
                if(_parent.itemData.itemId == (int)Data.SceneItemIDs.MG_TOWER || _parent.itemData.itemId == (int)Data.SceneItemIDs.SNIPER_TOWER)
                {
                    Armature.gameObject.SetActive(false);
                }
            }
        }

        // With the armature hidden, no animation plays and the dead-state position is not passed
        // on.
        if(Armature != null && Armature.gameObject.activeSelf == false)
        {
            return;
        }

        // The second Play argument is the DragonBones play count: 0 loops and 1 plays once, so
        // attack and fall animations run a single time.
        if(Armature != null && Armature.animation != null) // Unit
        {
            switch(state)
            {
                case Data.State.ENTRY:
                {
                    Armature.animation.Play("Entry", 0);
                    break;
                }
                case Data.State.ATTACK:
                {
                    Armature.animation.Play("Attack", 1);
                    break;
                }
                case Data.State.WALK:
                {
                    Armature.animation.Play("Run", 0);
                    break;
                }
                case Data.State.IDLE:
                {
                    Armature.animation.Play("Idle", 0);
                    break;
                }
                case Data.State.SHAKE:
                {
                    Armature.animation.Play("Shake", 0);
                    break;
                }
                case Data.State.DESTROYED:
                {
                    // Check if the animation was defined
                    if(Armature.animation.animationNames.Contains("Destroy"))
                    {
                        Armature.animation.Play("Destroy", 0);
                    }
                    else // Check if the armature has a fall animation
                    {
                        // Without a Destroy animation, one of the two fall animations is picked at
                        // random.
                        Armature.animation.Play(_fallAnimations[UnityEngine.Random.Range(0, _fallAnimations.Length)], 1);
                    }

                    break;
                }
            }
        }

        // Passed on so the owning item's Update can place its dead-state particle here.
        if(DeadStateParticleInstantiatePosition != null && _parent != null)
        {
            _parent.DeadStateParticleInstantiatePosition = DeadStateParticleInstantiatePosition;
        }
    }

    public void WearMask(bool isTrue)
    {
        if(Mask != null)
        {
            Mask.SetActive(isTrue);
        }
    }

    public void SetSortingOrder(int sortingOrder)
    {
        Vector3 localPos = transform.localPosition;
        // A higher sorting order moves the visual toward the camera: 620 gives z -0.62.
        localPos.z = -sortingOrder / 1000.0f;
        transform.localPosition = localPos;
    }

    public void SetGunTarget(GameObject target)
    {
        if(Gun == null)
        {
            return;
        }

        // The angle from the item's right axis to the target-to-gun direction, measured around
        // -forward, becomes the gun's z rotation.
        float angle = Vector3.SignedAngle(Gun.transform.position - target.transform.position, transform.right, -Vector3.forward);
        Vector3 gunAngles = Gun.transform.eulerAngles;
        gunAngles.z = angle;
        Gun.transform.eulerAngles = gunAngles;
    }

    public void ChangeSprites(int spriteIndex)
    {
        // Get all the sprite changers from children
        SpriteChangerCtrl[] spriteChangers = GetComponentsInChildren<SpriteChangerCtrl>();
        
        // SceneItemRenderHelperCtrl.Init passes index 0 for user units and 1 for enemies.
        foreach(SpriteChangerCtrl curSpriteChanger in spriteChangers)
        {
            curSpriteChanger.ChangeSprite(spriteIndex);
        }
    }
}
