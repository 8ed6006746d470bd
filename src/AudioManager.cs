/*
 * Creates one child GameObject with its own AudioSource for each serialized clip and groups them
 * in a dictionary under two keys: looping background music and one-shot sound effects. Play
 * methods look a source up by key and clip index. At most one music source is tracked as current,
 * and muting works per group. isAllLoad turns true once Awake has built every source.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

	/// <summary>
	/// Sfx indexes the goods effects play: the coin and dia sounds CoinViewManager passes (19, 17) and
	/// the count tick (1).
	/// </summary>
	public enum TSfxSource
	{
		GOOD_GIVE = 1,
		GEM_GET = 17,
		ITEM_GET = 19
	}

	private static AudioManager instance;

	[SerializeField]
	AudioClip[] bgmClips;

	[SerializeField]
	AudioClip[] sfxClips;

	[SerializeField]
	float bgmVolume = 0.2f;

	[SerializeField]
	float sfxVolume = 0.75f;

	Dictionary<int, List<AudioSource>> audioAssDic = new Dictionary<int, List<AudioSource>>();

	AudioSource currentPlayBgmAs;

	public bool isAllLoad = false;


    /// <summary>
    /// Dictionary keys, and also the keys SetMuteWithKey expects: 0 for music and 1 for effects.
    /// </summary>
    const int indexOfBgmAss = 0;
    const int indexOfSfxAss = 1;

	private const string asname = "audioSource_{0}";

	public static AudioManager Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		if (instance)
		{
			DestroyImmediate(this.gameObject); return;
		}
		instance = this;

        InitAudioSources();

        isAllLoad = true;

    }

    private void InitAudioSources()
    {
        for (int i = 0; i < bgmClips.Length; i++)
        {
            // In Unity a lower priority number wins when voices run short, so effects at 128 rank
            // just above music at 129.
            CreateAudioSource(i, bgmClips[i], bgmVolume, 129, true, false);
        }

        for (int i = 0; i < sfxClips.Length; i++)
        {
            CreateAudioSource(i, sfxClips[i], sfxVolume, 128, false, false);
        }
    }

    private void CreateAudioSource(int index, AudioClip audioClip, float volume, int priority, bool isLoop, bool isPlayOnAwake)
    {
        // Music and effect indexes both start at 0, so the two groups produce children with the
        // same names.
        var go = new GameObject(string.Format(asname, index));
        go.transform.SetParent(transform);

        var audioSource = go.AddComponent<AudioSource>();
        audioSource.volume = volume;
        audioSource.priority = priority;
        audioSource.loop = isLoop;
        audioSource.playOnAwake = isPlayOnAwake;

        audioSource.clip = audioClip;

        // The group is chosen by the loop flag alone, so a looping effect source would be stored
        // with the music.
        var key = isLoop ? indexOfBgmAss : indexOfSfxAss;

        AddAudioSource(key, audioSource);
    }

    /// <summary>
    /// The first source for a key creates the list; an AudioSource already in the list is not added
    /// twice.
    /// </summary>
    private void AddAudioSource(int key, AudioSource audioSource)
    {
        if (!audioAssDic.ContainsKey(key))
        {
            audioAssDic.Add(key, new List<AudioSource>());
            audioAssDic[key].Add(audioSource);
            return;
        }

        if (!audioAssDic[key].Contains(audioSource))
            audioAssDic[key].Add(audioSource);
    }

    /// <summary>
    /// Returns null when the key has no list or the index is not below its count, which lets the
    /// play methods ignore unknown indexes.
    /// </summary>
    private AudioSource GetAudioSource(int key, int index)
    {
        AudioSource result = null;

        if (audioAssDic.ContainsKey(key) && audioAssDic[key].Count > index)
            result = audioAssDic[key][index];

        return result;
    }

    public void PlayBgmByIndex(int index)
    {
        var audioSource = GetAudioSource(indexOfBgmAss, index);

        if (audioSource == null)
            return;

        // Stops the previous track so only one music source plays at a time.
        if (currentPlayBgmAs != null)
            currentPlayBgmAs.Stop();

        audioSource.Play();
		currentPlayBgmAs = audioSource;
    }

    public void PlaySfxByIndex(int index)
    {
        var audioSource = GetAudioSource(indexOfSfxAss, index);

        if (audioSource == null)
            return;

        // Calling Play on a source that is already playing restarts its clip, so one effect cannot
        // overlap with itself.
        audioSource.Play();
    }

	public void SetMuteWithKey(int bgmKeyIsZero, bool isMute)
	{
		// Uses the indexer directly, so a key whose group got no clips throws
		// KeyNotFoundException.
		var list = audioAssDic[bgmKeyIsZero];

		for(int i = 0; i < list.Count; i++)
		{
			list[i].mute = isMute;
		}
	}
}
