/*
 * Cross-fades the background music to the track tied to the selected ship while the game isn't
 * running. Start fetches each entry's enabled flag from its URL; Update then picks the first
 * enabled entry listing the selected ship, falling back to entry 0.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MusicManager : MonoBehaviour
{
    
    [System.Serializable]
    public class ShipMusic
    {
        public AudioClip clip;
        public int[] ships;
        public string enabledUrl;
        public bool isEnabled;
    }

    public AudioClip defaultMusic;
    public AudioSource musicSource;
    public ShipMusic[] shipMusic;

    private AudioClip currentMusic;

    private void Awake()
    {
        currentMusic = defaultMusic;
    }

	public IEnumerator Start()
	{
        // Starts at 1, so entry 0 keeps its inspector isEnabled; requests run one after another,
        // each awaited before the next.
        for (int i = 1; i < shipMusic.Length; i++)
        {
            WWW w = new WWW(shipMusic[i].enabledUrl);

            yield return w;

            if (string.IsNullOrEmpty(w.error))
            {
                // Only "true" or "false" counts, ignoring case and surrounding whitespace. Any
                // other body, like a request error, leaves the flag unchanged.
                bool isEnabled;
                if (bool.TryParse(w.text, out isEnabled))
                {
                    shipMusic[i].isEnabled = isEnabled;
                }
            }
        }
	}

	public void Update()
	{
		if (Game.State == Game.GameState.Running)
		{
			return;
		}

        for (int i = 0; i < shipMusic.Length; i++)
        {
            if (!shipMusic[i].isEnabled)
            {
                continue;
            }
            
            for (int j = 0; j < shipMusic[i].ships.Length; j++)
            {
                if (ShipSelector.selectedShip == shipMusic[i].ships[j])
                {
                    TransitionToMusic(shipMusic[i]);
                    return;
                }
            }
        }

        // With selectedShip at -1 nothing changes; any other unmatched ship falls back to entry 0,
        // which TransitionToMusic still ignores if that entry is disabled.
        if (ShipSelector.selectedShip != -1)
        {
            TransitionToMusic(shipMusic[0]);
        }
	}

    private void TransitionToMusic(ShipMusic music)
    {
        if (currentMusic == music.clip || !music.isEnabled)
        {
            return;
        }

        // Set before the fade so later frames see the target as current and don't restart the
        // transition.
        currentMusic = music.clip;

        // Stops any running fade on the source without completing it, then fades out over one
        // second; the clip swap and fade back up to 0.5 happen in the completion callback.
        DOTween.Kill(musicSource, false);
        musicSource.DOFade(0.0f, 1.0f).OnComplete(() =>
            {
                musicSource.clip = currentMusic;
                musicSource.Play();
                musicSource.DOFade(0.5f, 1.0f);
            });
    }

    private void PlayCurrentMusic()
    {
        musicSource.clip = currentMusic;
        musicSource.Play();
        musicSource.DOFade(0.5f, 1.0f);
    }

}
