using UnityEngine;

using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name from UI events.
/// </summary>
public class PASceneManager : MonoBehaviour
{
    public string stageName;
    // Start is called before the first frame update
    void Start()
    {
        
    }


    public void ChangeScene()
    {
        // An empty or unregistered stageName makes LoadScene fail.
        SceneManager.LoadScene(stageName);
    }

    public void ChangeScene(string sn)
    {
        SceneManager.LoadScene(sn);
    }
}
