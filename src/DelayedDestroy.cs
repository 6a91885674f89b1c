/*
 * On every enable, schedules this gameObject to go to Recycler.Recycle after delay seconds.
 */
using UnityEngine;

/// <summary>
/// Destroys itself or an attached gameObject after a duration
/// </summary>
public class DelayedDestroy : MonoBehaviour
{
    /// <summary>
    /// Time till destroy called
    /// </summary>
    public float delay = 2f;

    void OnEnable()
    {
        ThreadedDelegate.ExecuteDelayed(delay, () =>
        {
            Recycler.Recycle(gameObject, true);
        }, null, false);
    }
}
