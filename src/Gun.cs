/*
 * Gun item that spawns networked bullets. Use decides when a shot is tried. Shoot enforces a
 * cooldown that Update counts down, and reads speed, damage, rate and spread from the room's
 * WeaponCustomization. IsCompatible reports which attachment slots have a mount transform
 * assigned.
 */
using UnityEngine;
using Photon.Pun;

public class Gun : Item
{
    [Header("Stats")]
    public string weaponName;
    public float bulletSpeed;
    public float bulletDamage;

    public GunType gunType;

    public float fireRate;
    public float fireSpread;
    [HideInInspector]
    public float cooldown;

    [Header("References")]
    public GameObject gunBullet;
    public ParticleSystem bulletHitEffect;
    public Transform cross;
    public Transform handle;
    public Transform sight;
    public Transform silencer;

    protected Camera cam;

    WeaponCustomization weaponCustomization;

    void Start()
    {
        cam = Camera.main;
        weaponCustomization = RoomManager.Instance.GetComponent<WeaponCustomization>();
    }

    void Update()
    {
        cooldown -= Time.deltaTime;
    }

    public override void Use()
    {
        // SemiAuto tries to fire on every Use call, which is every frame the button is held; other
        // types fire only on the frame the button goes down.
        if (gunType == GunType.SemiAuto)
        {
            Shoot();
        }
        else if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Shoot();
        }
    }

    protected virtual void Shoot()
    {
        if (cooldown <= 0f)
        {
            // The fire rate is used directly as the number of seconds until the next shot is
            // allowed.
            cooldown = weaponCustomization.GetFireRate();

            AudioManager.Instance.Play("GunShoot");

            Quaternion finalDirection = transform.rotation;

            // Example: a spread of 1 gives a range of about ±28.3, about ±0.49 after Deg2Rad,
            // applied as the z angle of Quaternion.Euler.
            float spreadRotation = Random.Range(-(weaponCustomization.GetFireSpread() * 5100) / 180, (weaponCustomization.GetFireSpread() * 5100) / 180);
            spreadRotation *= Mathf.Deg2Rad;
            finalDirection *= Quaternion.Euler(0, 0, spreadRotation);


            // The spawn data order must match BulletInfo.Awake. The "(Clone)" suffix is stripped
            // so that Resources.Load finds the effect by name.
            PhotonNetwork.Instantiate(gunBullet.name, transform.position + transform.right * .5f, finalDirection, 0, new object[] { weaponCustomization.GetBulletSpeed(), weaponCustomization.GetBulletDamage(), bulletHitEffect.name.Replace("(Clone)", "") });
        }
    }

    public bool IsCompatible(AttachmentType attachement)
    {
        if (attachement == AttachmentType.Cross)
        {
            return cross != null;
        }
        else if(attachement == AttachmentType.Handle)
        {
            return handle != null;
        }
        else if(attachement == AttachmentType.Sight)
        {
            return sight != null;
        }
        else if(attachement == AttachmentType.Silencer)
        {
            return silencer != null;
        }

        return false;
    }
}
