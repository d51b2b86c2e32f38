/*
 * Abstract held item with a sprite for display and a Use action.
 */
using UnityEngine;

public abstract class Item : MonoBehaviour
{
    [Space(10)]
    public SpriteRenderer image;

    abstract public void Use();
}
