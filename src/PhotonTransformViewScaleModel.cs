/*
 * Serialisable scale-sync settings; the Lerp speed defaults to zero, so Lerp mode leaves scale
 * unchanged until set.
 */
using System;

[Serializable]
public class PhotonTransformViewScaleModel
{
	public enum InterpolateOptions
	{
		Disabled,
		MoveTowards,
		Lerp
	}

	public bool SynchronizeEnabled;

	public InterpolateOptions InterpolateOption;

	public float InterpolateMoveTowardsSpeed = 1f;

	public float InterpolateLerpSpeed;
}
