/*
 * Exercises the game's small components one at a time in the headless engine. Add builds each
 * component on a fresh object, and the test then advances game time with Host.Run or Host.Step and
 * asserts on the colours, transforms, sprites, sounds and spawned objects it leaves.
 * MakeMenuManager supplies the MenuManager whose palette and AudioSource the colour and audio
 * checks read. Unsubscribe takes a handler out of the game's static message list. Times add up
 * across a test's runs, so each expected value depends on the total elapsed before its check.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest {
	/// <summary>
	/// One palette serves both as the MenuManager's flashing colours and as the flasher's list, so
	/// a flashed colour can be checked against it.
	/// </summary>
	static readonly Color[] Colors = { Color.red, Color.green, Color.blue };

	// Adds T to a new inactive object, so set runs before Awake/OnEnable.
	static T Add<T>(Action<T> set, params Type[] extra) where T : Component {
		var go = new GameObject(typeof(T).Name, extra);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	// Game's subscriber list is static: drop the handler again.
	static MenuManager MakeMenuManager() {
		MenuManager mm = Add<MenuManager>(m => {
			m.fpsText = new GameObject("FPS").AddComponent<Text>();
			m.popupDialog = new GameObject("Popup").AddComponent<PopupDialog>();
			m.flashingColors = Colors;
		}, typeof(AudioSource));
		return mm;
	}

	/// <summary>
	/// Delegates for the same target and method compare equal, so this one matches the handler the
	/// component subscribed with, and UnSubscribe can remove it.
	/// </summary>
	static void Unsubscribe(Game.MessageType type, object target, string method) =>
		Game.UnSubscribe(type, (Action<Game.GameMessage>)Delegate.CreateDelegate(typeof(Action<Game.GameMessage>), target, method));

	[Fact]
	public void ColourComponentsFlashAndShift() {
		MakeMenuManager();
		ColorFlash flash = Add<ColorFlash>(c => { }, typeof(Image));
		Image flasher = Add<ColorFlasher>(c => c.colors = Colors, typeof(Image)).GetComponent<Image>();
		// An empty colour list gives the flasher nothing to show, so its image must stay white.
		Image still = Add<ColorFlasher>(c => c.colors = new Color[0], typeof(Image)).GetComponent<Image>();
		var mat = new Material((Shader)null);
		ColorShifter shifter = Add<ColorShifter>(c => { c.colorShifts = new[] { Color.red, Color.blue }; c.targetMaterial = mat; c.shiftSpeed = 0.05f; });
		Assert.Equal(Color.red, mat.color);

		// The half-step offset puts each later check mid-interval. At 0.15, 0.25 and 0.35 s the
		// flasher must show green, blue and then red, one colour per 0.1 s after the starting red.
		Host.Run(0.05f);
		foreach (Color c in new[] { Color.green, Color.blue, Color.red }) {
			Host.Run(0.1f);
			Assert.Equal(c, flasher.color);
		}
		Assert.Equal(Color.white, still.color);
		Color frozen = flash.GetComponent<Image>().color;
		Assert.Contains(frozen, Colors);
		// Disabling ColorFlash must freeze its image while MenuManager.currentFlashColor keeps
		// moving on.
		flash.enabled = false;
		Host.Run(0.1f);
		Assert.Equal(frozen, flash.GetComponent<Image>().color);
		Assert.NotEqual(frozen, MenuManager.currentFlashColor);

		Assert.True(Host.RunUntil(() => mat.color == Color.blue, 5f));
		UnityEngine.Object.Destroy(shifter.gameObject);
		// For 60 frames after the shifter's object is destroyed, the material must read the first
		// colour, red, so nothing is still shifting it.
		for (int i = 0; i < 60; i++) {
			Host.Step();
			Assert.Equal(Color.red, mat.color);
		}
	}

	[Fact]
	public void MotionComponentsAnimateTheirTransforms() {
		// Three sprites at 10 fps give index floor(t × 10) mod 3. That is sprites[1] at 0.15 s,
		// and sprites[0] at 0.35 s (floor 3.5 = 3, and 3 mod 3 = 0).
		AnimatedSpriteSheet sheet = Add<AnimatedSpriteSheet>(s => { s.sprites = new[] { new Sprite(), new Sprite(), new Sprite() }; s.fps = 10; }, typeof(Image));
		// The expected angle treats rotation as degrees per second scaled by speed: 90 × 2 × 0.25
		// s = 45° about z.
		Spinner spinner = Add<Spinner>(s => { s.rotation = new Vector3(0, 0, 90); s.speed = 2; });
		// At 0.5 a second, the offset x must read 0.5 after the 1.0 s elapsed before that check
		// (0.15 + 0.1 + 0.1 + 0.65).
		TexturePanner panner = Add<TexturePanner>(p => p.panSpeed = new Vector2(0.5f, 0), typeof(MeshRenderer));
		Transform tween = Add<DOTweener>(t => {
			t.doPosition = t.doRotation = t.doScale = true;
			t.position = new Vector3(3, 0, 0);
			t.rotation = new Vector3(0, 0, 90);
			t.scale = Vector3.one * 2;
		}).transform;
		var target = new GameObject("Target").transform;
		target.position = new Vector3(1, 2, 0);
		target.rotation = Quaternion.Euler(0, 0, 90);
		// The offset is added unrotated: target (1, 2, 0) plus (0, 1, 0) gives (1, 3, 0). Rotating
		// it with the target's 90° about z would have given (0, 2, 0).
		Transform follower = Add<PointConstraint>(p => { p.target = target; p.offset = new Vector3(0, 1, 0); }).transform;
		Transform loose = Add<PointConstraint>(p => p.transform.position = new Vector3(7, 7, 0)).transform;

		Host.Run(0.15f);
		Assert.Same(sheet.sprites[1], sheet.GetComponent<Image>().overrideSprite);
		Assert.Equal(new Vector3(1, 3, 0), follower.position);
		Assert.Equal(new Vector3(7, 7, 0), loose.position);
		Assert.Equal(Vector3.zero, tween.localPosition);
		Host.Run(0.1f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 45), spinner.transform.rotation) < 0.1f);
		Host.Run(0.1f);
		Assert.Same(sheet.sprites[0], sheet.GetComponent<Image>().overrideSprite);
		Host.Run(0.65f);
		Assert.Equal(0.5f, panner.GetComponent<MeshRenderer>().material.mainTextureOffset.x, 3);
		Host.Run(1.1f);
		Assert.True(tween.localPosition == new Vector3(3, 0, 0) && tween.localScale == Vector3.one * 2);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 90), tween.localRotation) < 0.1f);
	}

	[Fact]
	public void LifetimeAndInputComponentsReactAsDescribed() {
		DelayedDestroy timed = Add<DelayedDestroy>(d => d.delay = 0.5f);
		// The headless player counts as LinuxPlayer, so of these lists only the one naming it
		// keeps its object shown. The pressure object, with no list, stays active, and the Input
		// stub always reports pressure support.
		GameObject Platform(bool destroy, bool pressure, params RuntimePlatform[] platforms) => Add<PlatformSpecificObject>(p => {
			p.enabledPlatforms = platforms;
			p.destroyOnDisable = destroy;
			p.requiresTouchPressure = pressure;
		}).gameObject;
		GameObject here = Platform(false, false, RuntimePlatform.Android, RuntimePlatform.LinuxPlayer);
		GameObject hidden = Platform(false, false, RuntimePlatform.Android);
		GameObject gone = Platform(true, false, RuntimePlatform.Android);
		GameObject pressure = Platform(false, true);
		GameObject tapped = Add<DeactivateOnScreenTap>(d => { }).gameObject;

		// A moving touch is not a tap, so the object stays active. A touch in its Began phase, and
		// then a pressed mouse button, must each deactivate it within one step.
		Host.SetTouches(new Touch { phase = TouchPhase.Moved });
		Host.Run(0.3f);
		Assert.True(timed != null && here.activeSelf && pressure.activeSelf && tapped.activeSelf && !hidden.activeSelf && gone == null);
		Host.SetTouches(new Touch { phase = TouchPhase.Moved }, new Touch { phase = TouchPhase.Began });
		Host.Step();
		Assert.False(tapped.activeSelf);
		Host.SetTouches();
		tapped.SetActive(true);
		Host.SetMouse(Vector3.zero, true);
		Host.Step();
		Assert.False(tapped.activeSelf);
		Host.Run(0.3f);
		Assert.True(timed == null);

		int clicks = 0;
		ClickableCollider clickable = Add<ClickableCollider>(c => c.OnPointerClicked = new UnityEvent());
		clickable.OnPointerClicked.AddListener(() => clicks++);
		clickable.OnPointerClick(new PointerEventData(null) { position = new Vector2(5, 5) });
		Assert.Equal(1, clicks);

		bool? relayed = null;
		ToggleInverter inverter = Add<ToggleInverter>(t => t.onToggle = new Toggle.ToggleEvent(), typeof(Toggle));
		inverter.onToggle.AddListener(v => relayed = v);
		inverter.GetComponent<Toggle>().onValueChanged.AddListener(inverter.OnToggle);
		inverter.GetComponent<Toggle>().isOn = true;
		Assert.False(relayed);
	}

	[Fact]
	public void AudioComponentsPlayThroughTheMenuManagerAndMute() {
		MenuManager mm = MakeMenuManager();
		AudioSource ui = mm.GetComponent<AudioSource>();
		var clip = new AudioClip();
		// In its default mode the player sounds its clip once on enable, as a one-shot at volume
		// 0.5 on the MenuManager's AudioSource. In GameEvent mode it waits for the matching
		// broadcast.
		Add<AudioClipPlayer>(p => { p.clip = clip; p.volume = 0.5f; });
		Assert.Equal(new[] { (clip, 0.5f) }, ui.oneShots);
		AudioClipPlayer onEvent = Add<AudioClipPlayer>(p => {
			p.playMode = AudioClipPlayer.PlayMode.GameEvent;
			p.gameEventTrigger = Game.MessageType.ShipFlip;
			p.clip = clip;
		});
		Assert.Single(ui.oneShots);
		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShipFlip));
		Assert.Equal(2, ui.oneShots.Count);
		Unsubscribe(Game.MessageType.ShipFlip, onEvent, "OnGameMessage");

		AudioSourceController Music(bool fading, bool invert) => Add<AudioSourceController>(c => {
			c.GetComponent<AudioSource>().volume = 0.8f;
			c.useFading = fading;
			c.invertMute = invert;
		}, typeof(AudioSource));
		AudioSourceController fader = Music(true, false);
		AudioSource faded = fader.GetComponent<AudioSource>();
		Assert.True(faded.enabled);
		// With fading, muting must bring 0.8 down to 0 within 0.2 s, and unmuting must bring it
		// back to 0.8 within another 0.2 s.
		fader.Mute(true);
		Host.Run(0.2f);
		Assert.Equal(0f, faded.volume, 3);
		fader.Mute(false);
		Host.Run(0.2f);
		Assert.Equal(0.8f, faded.volume, 3);
		// Without fading the change is immediate. invertMute swaps the meaning, so Mute(false)
		// silences and Mute(true) restores 0.8.
		AudioSourceController inverter = Music(false, true);
		inverter.Mute(false);
		Assert.Equal(0f, inverter.GetComponent<AudioSource>().volume);
		inverter.Mute(true);
		Assert.Equal(0.8f, inverter.GetComponent<AudioSource>().volume);
		// A new controller must follow the MenuManager's AudioSource being off. The main menu's
		// audio toggle switches that source, as MainMenuSettingsApplyAndAreKept shows.
		ui.enabled = false;
		Assert.False(Music(false, false).GetComponent<AudioSource>().enabled);
	}

	[Fact]
	public void ObjectSpawnerKeepsSpawningClonesBesideTheHiddenTemplate() {
		var container = new GameObject("Container").transform;
		var rock = new GameObject("Rock");
		var comet = new GameObject("Comet", typeof(TrailRenderer));
		comet.GetComponent<TrailRenderer>().time = 0.2f;
		rock.transform.SetParent(container);
		comet.transform.SetParent(container);
		ObjectSpawner rocks = Add<ObjectSpawner>(s => {
			s.transform.position = new Vector3(5, 0, 0);
			s.prefab = rock;
			s.numberOfObjects = 2;
			s.spawnInterval = new Vector2(0.1f, 0.1f);
		});
		ObjectSpawner comets = Add<ObjectSpawner>(s => { s.prefab = comet; s.spawnInterval = new Vector2(10, 10); });
		Host.Step();

		Transform[] Clones() => Enumerable.Range(0, container.childCount).Select(container.GetChild).Where(t => t.name == "Rock(Clone)").ToArray();
		// After one step the template is hidden, and two active clones stand beside it at the
		// spawner's position (5, 0, 0).
		Assert.False(rock.activeSelf);
		Assert.Equal(2, Clones().Length);
		Assert.True(Clones().All(t => t.gameObject.activeSelf && t.position == new Vector3(5, 0, 0)));
		Assert.True(comets.hasTrail);
		TrailRenderer trail = container.GetComponentInChildren<TrailRenderer>();
		Assert.False(trail.enabled);
		Host.Run(0.3f);
		Assert.True(trail.enabled);
		// With a fixed 0.1 s interval, 0.3 s more must bring the clone count to at least six.
		Assert.True(Clones().Length >= 6);
	}
}
