/*
 * Lets other code replace the sprite shown by one serialized Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenBoosterCard : MonoBehaviour
{
    [SerializeField]
    private Image _type;

    public void SetSprite(Sprite sprite)
    {
        _type.sprite = sprite;
    }
}
