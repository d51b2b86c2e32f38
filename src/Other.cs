/*
 * Abstract Item branch; concrete subclasses must supply Use.
 */
using UnityEngine;

public abstract class Other : Item
{
    abstract public override void Use();
}
