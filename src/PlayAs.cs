/*
 * Plays the audio source at the given index, ignoring indexes past the array's end.
 */
using UnityEngine;

public class PlayAs : MonoBehaviour
{
    public AudioSource[] audioSources;

    public void PlayAsByIndex(int index = 0)
    {
        if (audioSources != null && audioSources.Length > index)
        {
            audioSources[index].Play();
        }
    }
}
