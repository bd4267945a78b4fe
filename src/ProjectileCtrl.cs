/*
 * Flies a projectile in an arc from a unit's gun point to a target, then reports the hit. SetData
 * hides the projectile and starts _WaitAndFire, which waits the item's entryTime, places it, sets
 * its arrival time and lets Update move it each frame. OnArrived tells the parent's AttackHelper,
 * resets the parent to IDLE and destroys the object 5 seconds later.
 */
using static Data;
using System.Collections;
using UnityEngine;

public class ProjectileCtrl : MonoBehaviour
{
    public ProjectileItemData projectileItem;
    public Animator Animator;
    public SpriteRenderer SpriteRenderer;
    public GameObject Particles;
    public GameObject SmokeTrailParticle;
    public TrailRenderer SmokeTrail;
    public TrailRenderer SmokeTrailSmall;

    bool projectileStarted;
    SceneItemBaseCtrl parent;
    Vector3 target;
    Vector3 startPosition;
    float timeOfArrival;

    /// <summary>
    /// Trails, sprite and particles are hidden so nothing shows during the entryTime wait.
    /// </summary>
    public void SetData(ProjectileItemData projectile, SceneItemBaseCtrl parent, Vector3 target)
    {
        if (this.SmokeTrail != null)
        {
            this.SmokeTrail.emitting = false;
        }
        if (this.SmokeTrailSmall != null)
        {
            this.SmokeTrailSmall.emitting = false;
        }
        this.SpriteRenderer.enabled = false;
        if (this.Particles != null)
        {
            this.Particles.SetActive(false);
        }
        if (this.SmokeTrailParticle != null)
        {
            this.SmokeTrailParticle.SetActive(false);
        }
        this.projectileItem = projectile;
        this.parent = parent;
        this.target = target;

        StartCoroutine(_WaitAndFire());
    }

    IEnumerator _WaitAndFire()
    {
        yield return new WaitForSeconds(this.projectileItem.entryTime);
        // The gun point comes from the sprite instance when there is one, otherwise from the
        // prefab instance.
        this.startPosition = this.parent.RenderHelper.spriteInstance != null ? this.parent.RenderHelper.spriteInstance.GunPoint.transform.position : this.parent.RenderHelper.prefabInstance.GunPoint.transform.position;
        this.transform.position = this.startPosition;
        // Flight time is horizontal distance over speed: 6 units at speed 3 arrive 2 seconds
        // later.
        this.timeOfArrival = Time.time + Mathf.Abs(this.target.x - this.startPosition.x) / this.projectileItem.speed;
        this.projectileStarted = true;
        this.SpriteRenderer.enabled = true;
        if (this.Particles != null)
        {
            this.Particles.SetActive(true);
        }
        if (this.SmokeTrailParticle != null)
        {
            this.SmokeTrailParticle.SetActive(true);
        }
        // Trails start only after the move to the gun point, so no trail is drawn from the
        // previous position.
        yield return new WaitForSeconds(0.1f);
        if (this.SmokeTrail != null)
        {
            this.SmokeTrail.emitting = true;
        }
        if (this.SmokeTrailSmall != null)
        {
            this.SmokeTrailSmall.emitting = true;
        }
    }

    void Update()
    {
        if (!this.projectileStarted)
        {
            return;
        }

        float startX = this.startPosition.x;
        float endX = this.target.x;
        float distanceX = endX - startX;
        // x advances toward the target at speed per second. y follows a straight line between the
        // start and target heights, plus a parabolic lift that is 0 at both ends and equals height
        // at the midpoint. With start 0, end 8 and height 2, x = 4 gives 2·4·(−4)/(−16) = 2 and x
        // = 2 gives 1.5.
        float progressX = Mathf.MoveTowards(this.transform.position.x, endX, this.projectileItem.speed * Time.deltaTime);
        float ratio = (progressX - startX) / distanceX;
        float progressY = Mathf.Lerp(this.startPosition.y, target.y, ratio);
        float arcHeight = this.projectileItem.height * (progressX - startX) * (progressX - endX) / (-0.25f * distanceX * distanceX);
        Vector3 newPosition = new Vector3(progressX, progressY + arcHeight, this.transform.position.z);

        // Turns the sprite along this frame's motion.
        this.SpriteRenderer.transform.right = (newPosition - this.transform.position).normalized;
        this.transform.position = newPosition;
        // Arrival is decided by time, not by reaching target.x.
        if (Time.time >= this.timeOfArrival)
        {
            OnArrived();
        }
    }

    /// <summary>
    /// Clearing projectileStarted stops Update, so OnArrived runs once per flight.
    /// </summary>
    public void OnArrived()
    {
        this.parent.AttackHelper.OnArrivedProjectile(this.target);
        if (this.Animator != null)
        {
            this.Animator.enabled = false;
        }
        this.SpriteRenderer.enabled = false;
        if (this.Particles != null)
        {
            this.Particles.SetActive(false);
        }
        this.projectileStarted = false;
        this.parent.RenderHelper.SetState(State.IDLE);
        Destroy(this.gameObject, 5f);
    }
}
