/*
 * Bobs water images up and down, with neighbours moving in opposite directions. Start gives odd
 * indices +1 and even ones -1; Update moves each image by 2 units per second times its sign and
 * flips every sign once the counter passes 370.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StoryWaterManager : MonoBehaviour
{
    public List<Image> water;
    private List<int> waterdir;
    private int counter;

    // Start is called before the first frame update
    void Start()
    {
        waterdir = new List<int>();

        for(int i = 0; i < water.Count; i++)
        {
            int x = i % 2;
            if (x != 1)
            {
                x = -1;
            }
            waterdir.Add(x);
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < water.Count; i++)
        {
            water[i].transform.Translate(0, waterdir[i] * 2 * Time.deltaTime, 0);
        }

        // The counter counts frames, not time, so the length of each swing changes with frame
        // rate.
        counter++;
        if (counter > 370)
        {
            counter = 0;
            for (int i = 0; i < water.Count; i++)
            {
                waterdir[i] = waterdir[i] * -1;
            }
        }
    }
}
