/*
 * Keeps one AudioSource in step with the global TempDataSaver.ambient flag. Start may play it
 * once, then Update checks the flag every frame and resumes or pauses the source to match.
 */
using UnityEngine;

public class AmbientPlayer : MonoBehaviour
{
    public AudioSource ambient;
    public bool playOnStart = true;
    // Start is called before the first frame update
    void Start()
    {
        if(playOnStart)
        {
            ambient.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Pausing rather than stopping lets playback resume from the same point when the flag
        // turns back on.
        if(TempDataSaver.ambient)
        {
            if(!ambient.isPlaying)
            {
                PlayAmbient();
            }
        }
        else if(!TempDataSaver.ambient)
        {
            if (ambient.isPlaying)
            {
                PauseAmbient();
            }
        }
    }

    public void PlayAmbient()
    {
        ambient.Play();
    }

    public void StopAmbient()
    {
        ambient.Stop();
    }

    public void PauseAmbient()
    {
        ambient.Pause();
    }
}
