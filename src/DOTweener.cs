/*
 * On every enable, starts separate local-move, additive local-rotation and scale tweens for each
 * flag that is set; all share the same ease, delay, duration and loop settings.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

public class DOTweener : MonoBehaviour {

    public bool doPosition;
    public Vector3 position;
    public bool doRotation;
    public Vector3 rotation;
    public bool doScale;
    public Vector3 scale;

    public Ease ease = Ease.OutQuad;
    /// <summary>
    /// With Incremental looping, each loop continues from where the last ended, so a y rotation of
    /// 90 over 4 loops turns 360 degrees in total.
    /// </summary>
    public LoopType loopType = LoopType.Incremental;
    public int loops = 1;
    public float delay = 1f;
    public float duration = 1f;

    void OnEnable()
    {
        if (doPosition)
        {
            transform.DOLocalMove(position, duration).SetEase(ease).SetDelay(delay).SetLoops(loops, loopType);
        }
        if (doRotation)
        {
            transform.DORotate(rotation, duration, RotateMode.LocalAxisAdd).SetEase(ease).SetDelay(delay).SetLoops(loops, loopType);
        }
        if (doScale)
        {
            transform.DOScale(scale, duration).SetEase(ease).SetDelay(delay).SetLoops(loops, loopType);
        }
    }
}
