using UnityEngine;

/// <summary>
/// Keeps the AudioSource in step with the shared music flag each frame, so a toggle in any scene
/// takes effect here.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public AudioSource music;
    public bool playOnStart = true;

    // Start is called before the first frame update
    void Start()
    {
        if (playOnStart)
        {
            music.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Pause rather than stop, so turning music back on resumes where it left off.
        if (TempDataSaver.music && !music.isPlaying)
        {
            PlayMusic();
        }
        else if (!TempDataSaver.music && music.isPlaying)
        {
            PauseMusic();
        }
    }

    public void PlayMusic()
    {
        music.Play();
    }

    public void StopMusic()
    {
        music.Stop();
    }

    public void PauseMusic()
    {
        music.Pause();
    }
}
