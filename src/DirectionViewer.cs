/*
 * Mirrors each listed transform vertically by negating its y scale, so calling twice restores the
 * original orientation.
 */
using UnityEngine;

public class DirectionViewer : MonoBehaviour 
{
    public Transform[] Direction;

    public void ChangeDirection()
    {
        foreach(var i in Direction)
        {
            i.localScale = new Vector3(i.localScale.x, -i.localScale.y, i.localScale.z);
        }
    }
}
