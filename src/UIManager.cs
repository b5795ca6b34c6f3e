/*
 * Refreshes a life label and an MM:SS run-time label every frame from the static values in
 * TempDataSaver, skipping any label left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Text lifetxt, timetxt;

    // Update is called once per frame
    void Update()
    {
        UpdateLife();
        UpdateTime();
    }

    void UpdateLife()
    {
        if (lifetxt != null)
        {
            lifetxt.text = TempDataSaver.life.ToString();
        }
    }

    void UpdateTime()
    {
        if (timetxt != null)
        {
            int minute, second;
            // For curTime 59 this shows 00:59, and for 61 it shows 01:01, the same format
            // TempDataSaver uses when a scene starts.
            minute = TempDataSaver.curTime / 60;
            second = TempDataSaver.curTime % 60;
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
            timetxt.text = m + ":" + s;
        }
    }
}
