// Stand-in for the tween library's component shortcuts (DOFade, DOScale, DORotate, DOAnchorPos, ... and DOKill); each tween targets its component.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public static class ShortcutExtensions {
		public static int DOKill(this Component target, bool complete = false) {
			return DOTween.Kill(target, complete);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
			return TweenManager.Create(() => target.alpha, x => target.alpha = x, endValue, duration, Lerp.Float, target);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration) {
			return TweenManager.Create(() => target.color.a, x => {
				Color c = target.color;
				c.a = x;
				target.color = c;
			}, endValue, duration, Lerp.Float, target);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration) {
			return TweenManager.Create(() => target.volume, x => target.volume = x, endValue, duration, Lerp.Float, target);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return TweenManager.Create(() => target.localScale, x => target.localScale = x, endValue, duration, Lerp.Vector3, target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration) {
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
			return TweenManager.Create(() => target.localPosition, x => target.localPosition = x, endValue, duration, Lerp.Vector3, target);
		}

		// Fast turns the world rotation to the given angles; the Add modes turn by the given angles about the local or world axes.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			// FastBeyond360 is handled like Fast here, turning straight to the target rotation;
			// DOTween's FastBeyond360 tweens the Euler angles and can turn past 360 degrees.
			if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360) {
				return TweenManager.Create(() => target.rotation, x => target.rotation = x, Quaternion.Euler(endValue), duration, Lerp.Rotation, target);
			}
			Quaternion from = Quaternion.identity;
			bool local = mode == RotateMode.LocalAxisAdd;
			return TweenManager.Create(() => {
				from = local ? target.localRotation : target.rotation;
				return Vector3.zero;
			}, x => {
				if (local) target.localRotation = from * Quaternion.Euler(x);
				else target.rotation = Quaternion.Euler(x) * from;
			}, endValue, duration, Lerp.Vector3, target);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) {
			return TweenManager.Create(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, Lerp.Vector2, target);
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) {
			return TweenManager.Create(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, Lerp.Vector2, target);
		}

		public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration) {
			return TweenManager.Create(() => new Vector2(target.preferredWidth, target.preferredHeight), x => {
				target.preferredWidth = x.x;
				target.preferredHeight = x.y;
			}, endValue, duration, Lerp.Vector2, target);
		}
	}
}
