/*
 * Checks that the rotation and scale sync controls write a value when sending, read it when
 * receiving, and then move the receiver's value toward it as the model's interpolation option
 * says. Each test gives one model to both a sender and a receiver control, so changing the option
 * on the model changes how the value already received is followed.
 */
using UnityEngine;
using Xunit;
using RotationOption = PhotonTransformViewRotationModel.InterpolateOptions;
using ScaleOption = PhotonTransformViewScaleModel.InterpolateOptions;

public class NetworkSyncTests : GameTest {
	// One 0.02 s frame, so Time.deltaTime is 0.02 until the next step.
	static void StepOf20ms() {
		float old = Host.frameTime;
		Host.frameTime = 0.02f;
		Host.Step();
		// Puts the previous frame time back so later steps run at the host's usual rate.
		Host.frameTime = old;
	}

	[Fact]
	public void RotationIsSentAndFollowedPerInterpolationOption() {
		var model = new PhotonTransformViewRotationModel { SynchronizeEnabled = true };
		var sender = new PhotonTransformViewRotationControl(model);
		var receiver = new PhotonTransformViewRotationControl(model);
		Quaternion id = Quaternion.identity, sent = Quaternion.Euler(0, 0, 90);
		var writer = new PhotonStream(true);
		sender.OnPhotonSerializeView(sent, writer, default);
		receiver.OnPhotonSerializeView(id, new PhotonStream(false, writer.ToArray()), default);

		StepOf20ms();
		// 3.6 degrees after 0.02 s means the default option turns toward the received 90 degrees
		// at 180 degrees per second.
		Assert.Equal(3.6f, Quaternion.Angle(id, receiver.GetRotation(id)), 2);
		model.InterpolateOption = RotationOption.Lerp;
		// The factor 0.1 is for the same 0.02 s frame, since Time.deltaTime holds until the next
		// step.
		Assert.True(Quaternion.Angle(Quaternion.Lerp(id, sent, 0.1f), receiver.GetRotation(id)) < 0.01f);
		model.InterpolateOption = RotationOption.Disabled;
		Assert.Equal(sent, receiver.GetRotation(id));

		model.SynchronizeEnabled = false;
		var quiet = new PhotonStream(true);
		sender.OnPhotonSerializeView(id, quiet, default);
		Assert.Empty(quiet.ToArray());
		// With sync off the receiver applies nothing: the stream keeps its one item and the
		// rotation stays at the earlier sent value.
		var incoming = new PhotonStream(false, new object[] { id });
		receiver.OnPhotonSerializeView(id, incoming, default);
		Assert.Single(incoming.ToArray());
		Assert.Equal(sent, receiver.GetRotation(id));
	}

	[Fact]
	public void ScaleIsSentAndFollowedPerInterpolationOption() {
		var model = new PhotonTransformViewScaleModel { SynchronizeEnabled = true, InterpolateLerpSpeed = 5 };
		var sender = new PhotonTransformViewScaleControl(model);
		var receiver = new PhotonTransformViewScaleControl(model);
		Assert.Equal(Vector3.one, receiver.GetScale(Vector3.zero));
		var sent = new Vector3(2, 1, 1);
		var writer = new PhotonStream(true);
		sender.OnPhotonSerializeView(sent, writer, default);
		receiver.OnPhotonSerializeView(Vector3.one, new PhotonStream(false, writer.ToArray()), default);

		StepOf20ms();
		// The default option snaps straight to the sent scale.
		Assert.Equal(sent, receiver.GetScale(Vector3.one));
		model.InterpolateOption = ScaleOption.MoveTowards;
		// 1.02 is one 0.02 s step from x 1 toward 2 at one unit per second.
		Assert.Equal(new Vector3(1.02f, 1, 1), receiver.GetScale(Vector3.one));
		model.InterpolateOption = ScaleOption.Lerp;
		// Lerp speed 5 times 0.02 s gives a factor of 0.1, so x moves a tenth of the way from 1 to
		// 2, giving 1.1.
		Assert.Equal(new Vector3(1.1f, 1, 1), receiver.GetScale(Vector3.one));
	}
}
