/*
 * Credits panel. On Show it tweens its RectTransform higher and larger over 0.25 s and fades two
 * images in; Hide plays the reverse.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Menu_Credits : Menu {

	public Image image1;
	public Image image2;

	public override void Show() {
		base.Show();

		RectTransform rt = (RectTransform)transform;
		rt.DOAnchorPos(new Vector2(0, -250), 0.25f).SetEase(Ease.OutCirc);
		rt.DOSizeDelta(new Vector2(0, -700), 0.25f).SetEase(Ease.OutCirc);
		image1.DOFade(1, 0.25f);
		image2.DOFade(1, 0.25f);
	}

	public override void Hide() {
		RectTransform rt = (RectTransform)transform;
		rt.DOAnchorPos(new Vector2(0, -405), 0.25f).SetEase(Ease.OutCirc);
		// The base Hide runs only after the resize tween ends, so the panel keeps blocking
		// raycasts while it shrinks.
		rt.DOSizeDelta(new Vector2(0, -1190), 0.25f).SetEase(Ease.OutCirc).OnComplete(() => {
			base.Hide();
		});
		image1.DOFade(0, 0.1f);
		image2.DOFade(0, 0.1f);
	}

	public void OnOpenUrl(string url) {
		Application.OpenURL(url);
	}
}
