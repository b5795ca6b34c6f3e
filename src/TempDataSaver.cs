/*
 * Holds game-wide state in static fields that survive scene loads: best time, play count, current
 * run time in seconds, lives, and the music, ambient and sound switches. Each scene's instance
 * uses its checkbox fields to pick setup steps, which Start applies in a fixed order before
 * filling any assigned labels with ON/OFF or MM:SS text. Buttons call the toggle and reset
 * methods, which change the static values and refresh their labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempDataSaver : MonoBehaviour
{
    public static int topTime = -1, totalPlayed;
    public static int curTime;
    public static int life;
    public static bool music = true, ambient = true, sfx = true;

    public bool resetTimer, startTimer, finishTimer, setLife, addPlayed;
    public int lifeSetter = 5;

    public Text displayTotalPlayed;
    public Text displayTimer, displayTopTimer; //MM:SS
    public Text displayMusic, displaySound, displayAmbient;

    // Start is called before the first frame update
    void Start()
    {
        // finishTimer is checked before resetTimer, so a scene with both set records the finished
        // run as a best-time candidate before clearing it.
        if (finishTimer)
        {
            AddTopTime(curTime);
        }

        if (resetTimer)
        {
            ResetTimer();
        }

        if (startTimer)
        {
            StartTimer();
        }

        if (setLife)
        {
            life = lifeSetter;
        }

        if (addPlayed)
        {
            AddTotalPlayed();
        }

        if (displayMusic != null)
        {
            ShowOnOff(ref displayMusic, music);
        }

        if (displaySound != null)
        {
            ShowOnOff(ref displaySound, sfx);
        }

        if (displayAmbient != null)
        {
            ShowOnOff(ref displayAmbient, ambient);
        }

        if (displayTimer != null)
        {
            int minute, second;  
            // For 125 seconds this gives minute 2 and second 5, shown as 02:05; minutes of 100 or
            // more print all their digits, as in 100:00.
            minute = curTime / 60;
            second = curTime % 60;
            string m = string.Empty, s = string.Empty;
            if (minute < 10)
            {
                m += "0";
            }

            if (second < 10)
            {
                s += "0";
            }

            m += minute.ToString();
            s += second.ToString();
            displayTimer.text = m + ":" + s;
        }

        // A topTime of -1 means no run has been recorded, so the label keeps whatever text it
        // already has.
        if (displayTopTimer != null && topTime != -1)
        {
            int minute, second;
            minute = topTime / 60;
            second = topTime % 60;
            string m = string.Empty, s = string.Empty;
            if (minute < 10)
            {
                m += "0";
            }

            if (second < 10)
            {
                s += "0";
            }

            m += minute.ToString();
            s += second.ToString();
            displayTopTimer.text = m + ":" + s;
        }

        if (displayTotalPlayed != null)
        {
            displayTotalPlayed.text = totalPlayed.ToString();
        }
    }

    public void AddTotalPlayed()
    {
        totalPlayed++;
    }

    public void ResetTotalPlayed()
    {
        totalPlayed = 0;
    }

    /// <summary>
    /// Keeps the lower time, since a faster run is better; -1 counts as empty, so the first time
    /// recorded always replaces it.
    /// </summary>
    public void AddTopTime(int time)
    {
        if (topTime != -1)
        {
            if (topTime > time)
            {
                topTime = time;
            }
        }
        else
        {
            topTime = time;
        }
    }

    public void ResetTopTime()
    {
        topTime = -1;
    }

    public void StartTimer()
    {
        // Adds one second to curTime every second from now; calling this twice without a cancel
        // schedules two repeats, which count double.
        InvokeRepeating("AddTime", 0.0f, 1.0f);
    }

    void AddTime()
    {
        curTime++;
    }

    public void ResetTimer()
    {
        curTime = 0;
        // Cancelling the repeat as well keeps a reset timer at 0 until StartTimer runs again.
        CancelInvoke("AddTime");
    }

    public void PauseTimer()
    {
        CancelInvoke("AddTime");
    }

    public void MusicOnOff()
    {
        Toggle(ref music);

        if (displayMusic != null)
        {
            ShowOnOff(ref displayMusic, music);
        }
    }

    public void SoundOnOff()
    {
        Toggle(ref sfx);

        if (displaySound != null)
        {
            ShowOnOff(ref displaySound, sfx);
        }
    }

    public void AmbientOnOff()
    {
        Toggle(ref ambient);

        if (displayAmbient != null)
        {
            ShowOnOff(ref displayAmbient, ambient);
        }
    }

    public void Toggle(ref bool toggle)
    {
        if (toggle)
        {
            toggle = false;
        }
        else
        {
            toggle = true;
        }
    }

    public void ShowOnOff(ref Text txt, bool toggle)
    {
        if (toggle)
        {
            txt.text = "ON";
        }
        else
        {
            txt.text = "OFF";
        }
    }
}
