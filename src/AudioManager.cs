/*
 * Sends slider values to the Music and Sound parameters of an audio mixer and saves each under its
 * own preference key. ClickMenu replays this object's AudioSource.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{

    AudioSource source;

    [SerializeField] private AudioMixer masterMixer;
    [SerializeField] private string PlayerPrefMusic = "MusicValue";
    [SerializeField] private string PlayerPrefSound = "SoundValue";

    void Start()
    {
        source = GetComponent<AudioSource>();
    }

    public void SetMusicVolume(float Volume)
    {
        masterMixer.SetFloat("Music", Volume);
        PlayerPrefs.SetFloat(PlayerPrefMusic, Volume);
    }

    public void SetSoundVolume(float Volume)
    {
        masterMixer.SetFloat("Sound", Volume);
        PlayerPrefs.SetFloat(PlayerPrefSound, Volume);
    }

    public void ClickMenu()
    {
        // Playback starts 0.1 seconds into the clip instead of at its start.
        source.time = 0.1f;
        source.volume = 1;
        source.Play();
    }

}
