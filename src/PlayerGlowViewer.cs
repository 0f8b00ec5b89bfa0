/*
 * Shows or hides an assigned glow object by switching its active state on and off.
 */
using UnityEngine;

public class PlayerGlowViewer : MonoBehaviour
{
    public GameObject Glow;

    public void ActiveGlow()
    {
        this.Glow.SetActive(true);
    }

    public void DeactiveGlow()
    {
        this.Glow.SetActive(false);
    }
}
