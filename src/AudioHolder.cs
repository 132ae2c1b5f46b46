/*
 * Keeps the most recently awakened holder in a static Instance with its own AudioSource. PlayAudio
 * can then play a clip one-shot from anywhere, once a holder has awakened.
 */
using UnityEngine;

public class AudioHolder : MonoBehaviour
{
    public static AudioHolder Instance { get; private set; }

    public AudioClip SoundThunderAppear;
    public AudioClip SoundThunderAtk;

    private AudioSource _audioSource;

    private void Awake()
    {
        Instance = this;
        _audioSource = gameObject.AddComponent<AudioSource>();
    }

    public static void PlayAudio(AudioClip clip)
    {
        Instance._audioSource.PlayOneShot(clip);
    }
}
