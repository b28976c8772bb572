/*
 * Plays sound effects through a fixed pool of three AudioSources on one GameObject. A sound is
 * skipped when audio is off or the clip is missing.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class AudioController
{
	private const int POOL_SIZE = 3;

	private readonly AudioManager _audioManager;

	private readonly GameObject _audioPlayer = new GameObject("Winamp");
	private readonly List<AudioSource> _audioSourcePool = new List<AudioSource>();

	public AudioController()
	{
		_audioManager = AppModel.Instance.AudioManager;

		for (int i = 0; i < POOL_SIZE; i++)
		{
			ExpandPool();
		}
	}

	private AudioSource ExpandPool()
	{
		AudioSource result = _audioPlayer.AddComponent<AudioSource>();
		_audioSourcePool.Add(result);
		return result;
	}

	public void PlaySound(SoundCode soundCode)
	{
		if (_audioManager.IsOn)
		{
			var audioClip = ResourceHolder.Instance.GetSound(soundCode);
			if (audioClip == null)
			{
				Debug.LogWarning("Sound not found");
				return;
			}

			// Uses the first idle source. If all three are busy, source 0 is cut off and reused.
			var freeAudioPlayer = _audioSourcePool.FirstOrDefault(x => !x.isPlaying);
			if (freeAudioPlayer == null)
			{
				freeAudioPlayer = _audioSourcePool[0];
			}

			freeAudioPlayer.clip = audioClip;
			freeAudioPlayer.Play();
		}
	}
}
