/*
 * Keeps a networked object's scale in sync. The writing side sends its current scale, and the
 * reading side stores the received value. GetScale then snaps, moves or lerps toward that value,
 * as the model selects.
 */
using UnityEngine;

public class PhotonTransformViewScaleControl
{
	private PhotonTransformViewScaleModel m_Model;

	/// <summary>
	/// Starts at unit scale, so Disabled mode gives Vector3.one rather than zero before any data
	/// arrives.
	/// </summary>
	private Vector3 m_NetworkScale = Vector3.one;

	public PhotonTransformViewScaleControl(PhotonTransformViewScaleModel model)
	{
		m_Model = model;
	}

	public Vector3 GetScale(Vector3 currentScale)
	{
		switch (m_Model.InterpolateOption)
		{
		default:
			return m_NetworkScale;
		case PhotonTransformViewScaleModel.InterpolateOptions.MoveTowards:
			return Vector3.MoveTowards(currentScale, m_NetworkScale, m_Model.InterpolateMoveTowardsSpeed * Time.deltaTime);
		case PhotonTransformViewScaleModel.InterpolateOptions.Lerp:
			return Vector3.Lerp(currentScale, m_NetworkScale, m_Model.InterpolateLerpSpeed * Time.deltaTime);
		}
	}

	public void OnPhotonSerializeView(Vector3 currentScale, PhotonStream stream, PhotonMessageInfo info)
	{
		if (!m_Model.SynchronizeEnabled)
		{
			return;
		}
		if (stream.isWriting)
		{
			stream.SendNext(currentScale);
			return;
		}
		m_NetworkScale = (Vector3)stream.ReceiveNext();
	}
}
