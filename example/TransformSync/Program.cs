// The transform-sync example: does the part of Photon's transform view for the rotation and scale controls (an owner sends, a remote copy follows frame by frame).
using System;
using System.Globalization;
using UnityEngine;
using RotationOption = PhotonTransformViewRotationModel.InterpolateOptions;
using ScaleOption = PhotonTransformViewScaleModel.InterpolateOptions;

public static class Program {
	const int Cap = 600;

	/// <summary>
	/// Arguments: [ANGLE] [SCALE], the rotation in degrees around z (default 90) and a uniform scale
	/// factor (default 2), read with the invariant culture.
	/// </summary>
	public static int Main(string[] args) {
		// The first frame starts the game's IP version check: its hosts are this machine.
		IPv6Detection.ipv6Host = "::1";
		IPv6Detection.ipv4Host = "127.0.0.1";
		float angle = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 90f;
		float scale = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 2f;
		foreach (RotationOption option in Enum.GetValues(typeof(RotationOption))) {
			var model = new PhotonTransformViewRotationModel { SynchronizeEnabled = true, InterpolateOption = option };
			var owner = new PhotonTransformViewRotationControl(model);
			var copy = new PhotonTransformViewRotationControl(model);
			var writer = new PhotonStream(true);
			owner.OnPhotonSerializeView(Quaternion.Euler(0, 0, angle), writer, default);
			Quaternion current = Quaternion.identity;
			copy.OnPhotonSerializeView(current, new PhotonStream(false, writer.ToArray()), default);
			Follow("rotation " + option, "z", () => {
				current = copy.GetRotation(current);
				return current.eulerAngles.z;
			}, z => Mathf.Abs(Mathf.DeltaAngle(z, angle)) < 0.01f);
		}
		foreach (ScaleOption option in Enum.GetValues(typeof(ScaleOption))) {
			// InterpolateLerpSpeed defaults to 0, which would never move; 5 per second as the rotation's Lerp.
			var model = new PhotonTransformViewScaleModel { SynchronizeEnabled = true, InterpolateOption = option, InterpolateLerpSpeed = 5 };
			var owner = new PhotonTransformViewScaleControl(model);
			var copy = new PhotonTransformViewScaleControl(model);
			var writer = new PhotonStream(true);
			owner.OnPhotonSerializeView(Vector3.one * scale, writer, default);
			Vector3 current = Vector3.one;
			copy.OnPhotonSerializeView(current, new PhotonStream(false, writer.ToArray()), default);
			Follow("scale " + option, "x", () => {
				current = copy.GetScale(current);
				return current.x;
			}, x => Mathf.Abs(x - scale) < 0.001f);
		}
		return 0;
	}

	// Steps frames (Host.Step sets Time.deltaTime to Host.frameTime) until the copy arrives or the cap.
	static void Follow(string label, string axis, Func<float> next, Func<float, bool> arrived) {
		for (int frame = 1; frame <= Cap; frame++) {
			Host.Step();
			float value = next();
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,3} {1,-22} {2} = {3:F4}", frame, label, axis, value));
			if (arrived(value)) {
				Console.WriteLine(label + ": arrived at frame " + frame);
				return;
			}
		}
		Console.WriteLine(label + ": did not arrive by frame " + Cap);
	}
}
