/*
 * Steps through a story told in pages, each pairing a character image with another image at the
 * same index. Start hides every image and shows page 0; each NextStory hides the current pair and
 * shows the next one, and on the last page it loads Stage1 instead. Null entries leave a page
 * without that image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryStopMotionManager : MonoBehaviour
{
    public List<Image> character;
    public List<Image> elses;
    private int index;

    // Start is called before the first frame update
    void Start()
    {
        for(int i = 0; i < character.Count; i++)
        {
            if (character[i] != null)
            {
                character[i].enabled = false;
            }
        }

        for (int i = 0; i < elses.Count; i++)
        {
            if (elses[i] != null)
            {
                elses[i].enabled = false;
            }
        }

        if (character[0] != null)
        {
            character[0].enabled = true;
        }

        if (elses[0] != null)
        {
            elses[0].enabled = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void NextStory()
    {
        // With 4 character images, calls at index 0, 1 and 2 advance to page 3, and the fourth
        // call loads Stage1; elses is read at the same index, so it needs at least as many entries
        // as character.
        if (index >= character.Count - 1)
        {
            SceneManager.LoadScene("Stage1");
        }
        else
        {
            if (character[index] != null)
            {
                character[index].enabled = false;
            }

            if (elses[index] != null)
            {
                elses[index].enabled = false;
            }

            index++;

            if (character[index] != null)
            {
                character[index].enabled = true;
            }

            if (elses[index] != null)
            {
                elses[index].enabled = true;
            }
        }

    }
}
