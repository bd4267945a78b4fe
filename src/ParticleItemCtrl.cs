/*
 * Returns a particle object to SceneController's pool once the timer set by KillAfter runs out;
 * before KillAfter is called both times are 0, so the first Update returns it at once.
 */
using UnityEngine;

public class ParticleItemCtrl : MonoBehaviour
{
    float _startTime;
    float _killTime;

    public void KillAfter(float time)
    {
        this._killTime = time;
        this._startTime = Time.time;
    }

    public void Kill()
    {
        SceneController.instance.ReturnParticle(this);
    }

    void Update()
    {
        if (Time.time - this._startTime >= this._killTime)
        {
            Kill();
        }
    }
}
