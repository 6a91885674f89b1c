/*
 * Mutes or unmutes a sibling AudioSource by setting or tweening its volume between zero and the
 * volume it had at Awake, and copies the on/off state of MenuManager's own AudioSource.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// An audio source class that can mute the audio when the Mute(bool muted) is used
/// </summary>
public class AudioSourceController : MonoBehaviour 
{
    /// <summary>
    /// Inverts if audio will be muted or unmuted bassed on the bool passed in in Mute
    /// </summary>
    public bool invertMute = false;

    AudioSource audioSource;
    /// <summary>
    /// Captured once in Awake, so unmuting always returns to this value and not to any later volume
    /// change.
    /// </summary>
    float originalVolume;

    public bool useFading = true;
    public float fadeSpeed = 0.1f;

    /// <summary>
    /// On component awake, caches reference to audiosource
    /// </summary>
    void Awake ()
    {
        audioSource = GetComponent<AudioSource>();
        originalVolume = audioSource.volume;
        // Awake needs MenuManager.Instance and its AudioSource to exist already.
        audioSource.enabled = MenuManager.Instance.GetComponent<AudioSource>().enabled;
	}

    /// <summary>
    /// Mutes the AudioSource attached to the gameObject
    /// </summary>
    public void Mute(bool muted)
    {
        if (invertMute)
        {
            muted = !muted;
        }
        if (useFading)
        {
            // Stops any fade still running, so a quick mute then unmute does not leave two tweens
            // driving the volume at once.
            audioSource.DOKill();
            audioSource.DOFade(muted ? 0f : originalVolume, fadeSpeed);
        }
        else
        {
            audioSource.volume = muted ? 0f : originalVolume;
        }
    }
}
