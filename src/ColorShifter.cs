/*
 * Loops a color tween on targetMaterial for the object's lifetime: each pass waits, blends toward
 * one colorShifts entry, then picks a random next entry and restarts. Tweens are tagged with this
 * component, so OnDestroy can kill them and restore the first color.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

/// <summary>
/// Changes the tint of the attached renderer's material based on the options set in this script
/// </summary>
public class ColorShifter : MonoBehaviour 
{
    /// <summary>
    /// The shown color on the renderer material.
    /// </summary>
    public Color currentColor;
    /// <summary>
    /// Array of colors that will loop through to be applied to the gameObject's material
    /// </summary>
    public Color[] colorShifts;
    /// <summary>
    /// Duration of the shift to the next color
    /// </summary>
    public float shiftSpeed;
    /// <summary>
    /// The pause time between color shifts
    /// </summary>
    public float colorStayDuration;
    /// <summary>
    /// The target material to set the color to
    /// </summary>
    public Material targetMaterial;

    int currentIndex = 0;

    void Awake()
    {
        currentColor = colorShifts[0];
        // colorShifts needs at least one entry; index 0 is both the starting color and the color
        // restored on destroy.
        targetMaterial.color = currentColor;
    }

    void OnDestroy()
    {
        // Killing by target stops OnComplete from restarting the loop after destruction.
        DOTween.Kill(this);
        currentColor = colorShifts[0];
        targetMaterial.color = currentColor;
    }

    /// <summary>
    /// Begins material tint shifting based on set settings
    /// </summary>
    void Start ()
    {
        // The first pass tweens toward colorShifts[0], which is already shown, so the first
        // visible change comes after the second delay. Each pass waits colorStayDuration, then
        // blends over shiftSpeed seconds.
        DOTween.To(() => currentColor, x => currentColor = x, colorShifts[currentIndex], shiftSpeed).SetTarget(this).SetDelay(colorStayDuration).SetEase(Ease.InOutQuad).OnUpdate(() =>
        {
            targetMaterial.color = currentColor;
        }).OnComplete(() =>
        {
            // The integer Random.Range excludes its upper bound, so the index stays within
            // 0..Length-1. It can repeat the current color, which gives a pass with no visible
            // change.
            currentIndex = Random.Range(0, colorShifts.Length);
			Start();
        });
	}
}
