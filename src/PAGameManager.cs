/*
 * Handles pausing for the scene. Escape switches between Pause and UnPause, which set
 * Time.timeScale, show or hide the pause canvas, change cursor locking, and send a PauseGame or
 * PlayGame message to every GameObject. Scripts such as PlayerMovement and PremanAI respond to
 * those messages by setting their own paused flag.
 */
using UnityEngine;

public class PAGameManager : MonoBehaviour
{
    public bool mouseLocker;
    bool paused = false;
    bool escReader = false;

    public GameObject pausecanvas;

    // Start is called before the first frame update
    void Start()
    {
        // Running Pause and then UnPause at startup sends PlayGame to every object and leaves time
        // running at scale 1.
        Pause();
        UnPause();

        LockChecker();

        if (pausecanvas != null)
        {
            pausecanvas.SetActive(false);
        }
    }

    public void Pause()
    {
        UnlockMouse();
        paused = true;

        Time.timeScale = 0;
        Object[] objects = FindObjectsOfType(typeof(GameObject));
        GameObject go;
        foreach (Object o in objects)
        {
            go = (GameObject)o;
            // DontRequireReceiver lets the message go to every object, whether or not it has a
            // PauseGame method.
            go.SendMessage("PauseGame", SendMessageOptions.DontRequireReceiver);
        }

        if (pausecanvas != null)
        {
            pausecanvas.SetActive(true);
        }


    }

    public void UnPause()
    {
        LockChecker();

        paused = false;
        Time.timeScale = 1;
        Object[] objects = FindObjectsOfType(typeof(GameObject));
        GameObject go;
        foreach (Object o in objects)
        {
            go = (GameObject)o;
            go.SendMessage("PlayGame", SendMessageOptions.DontRequireReceiver);
        }

        if (pausecanvas != null)
        {
            pausecanvas.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // escReader holds the previous frame's GetKeyDown result, so the toggle fires only
            // when the previous frame didn't also report a press.
            if (escReader != Input.GetKeyDown(KeyCode.Escape))
            {

                if (paused)
                {
                    UnPause();
                }
                else
                {
                    Pause();
                }
            }
        }

        escReader = Input.GetKeyDown(KeyCode.Escape);
    }

    void LockMouse()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void UnlockMouse()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void LockChecker()
    {
        // mouseLocker decides whether unpaused play hides and locks the cursor, while Pause always
        // frees it.
        if (mouseLocker)
        {
            LockMouse();
        }
        else
        {
            UnlockMouse();
        }
    }

    public void ExitApplication()
    {
        Application.Quit();
    }
}
