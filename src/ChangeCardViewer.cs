/*
 * Shows or hides two groups of selection buttons together; each setter applies one active state to
 * every object in its array, and InitView hides both groups.
 */
using UnityEngine;

public class ChangeCardViewer : MonoBehaviour 
{
    public GameObject[] buttonSelectTypes, buttonSelectNumbers;

    public void SetButtonSelectTypeStatus(bool status)
    {
        foreach(var i in buttonSelectTypes)
        {
            i.SetActive(status);
        }
    }

    public void SetButtonSelectNumberStatus(bool status)
    {
        foreach (var i in buttonSelectNumbers)
        {
            i.SetActive(status);
        }
    }

    public void InitView()
    {
        SetButtonSelectTypeStatus(false);
        SetButtonSelectNumberStatus(false);
    }
}
