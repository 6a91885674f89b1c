/*
 * Keeps a networked object's rotation in sync. The writing side sends its current rotation to the
 * Photon stream, and the reading side stores what arrives. Each frame, GetRotation moves the local
 * rotation toward that stored value according to the model's interpolation option.
 */
using UnityEngine;

public class PhotonTransformViewRotationControl
{
	private PhotonTransformViewRotationModel m_Model;

	private Quaternion m_NetworkRotation;

	public PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
	{
		m_Model = model;
	}

	public Quaternion GetRotation(Quaternion currentRotation)
	{
		switch (m_Model.InterpolateOption)
		{
		default:
			return m_NetworkRotation;
		case PhotonTransformViewRotationModel.InterpolateOptions.RotateTowards:
			// Speed is in degrees per second: at 180 with a 0.02 s frame, the rotation turns at
			// most 3.6 degrees.
			return Quaternion.RotateTowards(currentRotation, m_NetworkRotation, m_Model.InterpolateRotateTowardsSpeed * Time.deltaTime);
		case PhotonTransformViewRotationModel.InterpolateOptions.Lerp:
			return Quaternion.Lerp(currentRotation, m_NetworkRotation, m_Model.InterpolateLerpSpeed * Time.deltaTime);
		}
	}

	public void OnPhotonSerializeView(Quaternion currentRotation, PhotonStream stream, PhotonMessageInfo info)
	{
		if (!m_Model.SynchronizeEnabled)
		{
			return;
		}
		if (stream.isWriting)
		{
			stream.SendNext(currentRotation);
			return;
		}
		m_NetworkRotation = (Quaternion)stream.ReceiveNext();
	}
}
