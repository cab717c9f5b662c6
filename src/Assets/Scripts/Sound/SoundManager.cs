using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SoundManager : MonoBehaviour
{
    private AudioSource[] _audioChannels;

	/// <summary>
	/// Channel 0 carries background music, and channels from 1 up carry effects.
	/// </summary>
	[SerializeField] [Range(1, 16)] private int _audioChannelsSize = 2;

    void Start()
    {
        // Channels exist only after Start; earlier calls find no array.
        _audioChannels = new AudioSource[_audioChannelsSize];
        for (int i = 0; i < _audioChannelsSize; i++)
			_audioChannels[i] = gameObject.AddComponent<AudioSource>();
    }

    void Update()
    {
    }

    /// <summary>
    /// Plays the BGM.
    /// </summary>
	public void playBGM(AudioClip audioClip)
	{
		playSound( audioClip, 0, true );
	}

    /// <summary>
    /// Stops the BGM.
    /// </summary>
    public void stopBGM()
    {
        stopSound(0);
    }

    /// <summary>
    /// Plays the sound effect.
    /// </summary>
	public void playSound(AudioClip audioClip, int channel = 1, bool looped = false)
	{
        if (channel >= _audioChannelsSize)//not enough channels available so the sound falls back to channel 1, or 0 if it is the only one
		{
			channel = _audioChannelsSize > 1 ? 1 : 0;
		}

        AudioSource channelAudio = _audioChannels[channel];
        // Playing on a channel cuts off whatever it was playing.
        channelAudio.Stop();
        channelAudio.clip = audioClip;
        channelAudio.loop = looped;
        channelAudio.Play();
	}

    /// <summary>
    /// Stops the sound effect.
    /// </summary>
    public void stopSound(int channel)
    {
        // Unlike playSound, there is no fallback here, so the channel must be below
        // _audioChannelsSize.
        _audioChannels[channel].Stop();
    }
}
