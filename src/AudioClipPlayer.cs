/*
 * Plays a clip through MenuManager.Instance.PlaySound, either right away each time the object is
 * enabled or later when a chosen Game message arrives, depending on playMode.
 */
using UnityEngine;

/// <summary>
/// Set of easy methods for playing audio
/// </summary>
public class AudioClipPlayer : MonoBehaviour 
{
    /// <summary>
    /// Enumeration of events that can trigger the audio to play
    /// </summary>
    public enum PlayMode
    {
        /// <summary>
        /// Audio plays while gameObject is enabled
        /// </summary>
        OnEnable,
        /// <summary>
        /// Audio plays when specific message is sent via Game.SendMessage
        /// </summary>
        GameEvent
    }

    /// <summary>
    /// Mode in which the audio will play
    /// </summary>
    public PlayMode playMode;
	/// <summary>
	/// Clip that will be played
	/// </summary>
	public AudioClip clip;
    /// <summary>
    /// Message that when received the audio will be played
    /// </summary>
    public Game.MessageType gameEventTrigger = Game.MessageType.GameStart;
    /// <summary>
    /// Sound volume
    /// </summary>
    public float volume = 1f;

    /// <summary>
    /// Checks if the audio should play
    /// </summary>
    void OnEnable()
    {
        // In OnEnable mode the clip plays on every enable, and a missing clip is skipped without
        // error.
        if (playMode == PlayMode.OnEnable)
        {
			if(clip)
            	MenuManager.Instance.PlaySound(clip, volume);
        }
       
        if(playMode == PlayMode.GameEvent)
        {
            // In GameEvent mode nothing plays yet; OnGameMessage is registered for
            // gameEventTrigger, and this registration happens again on every enable.
            Game.Subscribe(gameEventTrigger, OnGameMessage);
        }
    }

    /// <summary>
    /// Ignores the message contents and plays the clip at the set volume.
    /// </summary>
    void OnGameMessage(Game.GameMessage msg)
    {
        MenuManager.Instance.PlaySound(clip, volume);
    }

}
