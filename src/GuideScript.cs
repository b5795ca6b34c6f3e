/*
 * Shows two lines of guide text while the player stands in this trigger and clears them on exit; a
 * non-persistent guide then disables itself, so it appears on only one visit.
 */
using UnityEngine;
using UnityEngine.UI;


public class GuideScript : MonoBehaviour
{
    public Text guideTextTop, guideTextBottom;
    public string texttop = string.Empty, textbottom = string.Empty;
    public bool isPersistant = true, isActive = true;

    public void SetGuide()
    {
        guideTextTop.text = texttop;
        guideTextBottom.text = textbottom;
    }

    public void RemoveGuide()
    {
        guideTextTop.text = string.Empty;
        guideTextBottom.text = string.Empty;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player" && isActive)
        {
            SetGuide();
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player" && isActive)
        {
            RemoveGuide();
            // isActive is cleared only on exit, so the text for the current visit stays up until
            // the player leaves.
            if (isPersistant == false)
            {
                isActive = false;
            }
        }
    }
}
