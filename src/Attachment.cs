/*
 * ScriptableObject asset describing one weapon attachment: its slot type, sprite and numeric stat
 * additions.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Attachement")]
public class Attachment : ScriptableObject
{
    public AttachmentType type;
    public Sprite sprite;

    public int bulletSpeedAddition;
    public int bulletDamageAddition;

    public float fireRateAddition;
    public int fireSpreadAddition;
}
