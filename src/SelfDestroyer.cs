using UnityEngine;

/// <summary>
/// Lets another script remove the object this sits on.
/// </summary>
public class SelfDestroyer : MonoBehaviour
{
    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
