/*
 * Runs one networked player. Awake and Start read the spawn data to find the PlayerManager, pick
 * the equipped weapon and attach its attachment sprites on every client. Update then handles
 * movement, jumping, aiming, firing and the laser sight, but only on the owning client. Damage and
 * Heal are broadcast RPCs that each client applies to its own copy of health, and death is passed
 * on to PlayerManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;

public class PlayerController : MonoBehaviour
{
    [Header("Stats")]
    public float health;
    float maxHealth;
    [Space(10)]
    public float speed;
    public float moveLearping;
    public float jumpForce;
    public bool isGrounded;
    [Space(10)]
    public Item[] weaponList;

    int actualWeapon;

    int actualCross;
    int actualHandle;
    int actualSight;
    int actualSilencer;

    LineRenderer laser;
    Image weaponImage;

    Vector2 velocity;

    [HideInInspector]
    public Rigidbody2D rb;
    Camera cam;

    [HideInInspector]
    public PhotonView pv;
    Slider healthSlider;

    PlayerManager playerManager;

    WeaponCustomization weaponCustomization;

    void Awake()
    {
        pv = GetComponent<PhotonView>();

        // Slot 0 of the spawn data holds the PhotonView ID of the player's PlayerManager.
        playerManager = PhotonView.Find((int)pv.InstantiationData[0]).GetComponent<PlayerManager>();
    }

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        cam = Camera.main;
        healthSlider = GetComponentInChildren<Slider>();
        weaponImage = GameObject.Find("WeaponShow").GetComponent<Image>();
        // The laser uses whichever LineRenderer FindObjectOfType returns first in the scene.
        laser = FindObjectOfType<LineRenderer>();

        // The inspector health becomes the cap for every later clamp.
        maxHealth = health;

        healthSlider.maxValue = health;

        healthSlider.value = health;

        // Remote copies lose their Rigidbody2D and AudioListener, which leaves physics and audio
        // listening to the owner's copy.
        if (!pv.IsMine)
        {
            Destroy(rb);
            Destroy(GetComponent<AudioListener>());
        }

        weaponCustomization = RoomManager.Instance.GetComponent<WeaponCustomization>();

        // Slots 1 to 5 hold the weapon index, then the cross, handle, sight and silencer indices;
        // 0 in an attachment slot means none.
        actualWeapon = (int)pv.InstantiationData[1];

        actualCross = (int)pv.InstantiationData[2];
        actualHandle = (int)pv.InstantiationData[3];
        actualSight = (int)pv.InstantiationData[4];
        actualSilencer = (int)pv.InstantiationData[5];

        weaponCustomization.enabled = false;
        
        ChangeWeapon();

        CreateAttachments();
    }

    void Update()
    {
        if (!pv.IsMine)
            return;

        Move();
        Jump();
        WeaponDirection();
        Shoot();
        Laser();
    }

    void Move()
    {
        float targetSpeed = Input.GetAxisRaw("Horizontal") * speed;
        // SmoothDamp eases horizontal speed toward input times speed over moveLearping seconds and
        // keeps its state in velocity.x. Vertical speed is left to physics.
        rb.velocity = new Vector2(Mathf.SmoothDamp(rb.velocity.x, targetSpeed, ref velocity.x, moveLearping), rb.velocity.y);
    }

    void Jump()
    {
        // isGrounded is set by the GroundCheck child trigger.
        if (Input.GetKeyDown(KeyCode.Space) && isGrounded)
        {
            rb.AddForce(jumpForce * transform.up, ForceMode2D.Impulse);
        }
    }

    void ChangeWeapon()
    {
        for (int i = 0; i < weaponList.Length; i++)
        {
            // Only the selected weapon stays active, and the HUD image follows it on the owner
            // only.
            weaponList[i].gameObject.SetActive(actualWeapon == i);

            if (actualWeapon == i && pv.IsMine)
            {
                weaponImage.sprite = weaponList[actualWeapon].image.sprite;
                weaponImage.SetNativeSize();
            }
        }
    }

    void WeaponDirection()
    {
        Vector3 screenPos = Input.mousePosition;
        Vector2 delta = cam.ScreenToWorldPoint(screenPos) - weaponList[actualWeapon].transform.position;
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        weaponList[actualWeapon].transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        // Aiming left (for example at angle 180) flips the weapon's y scale so the sprite is not
        // drawn upside down.
        if (angle > -90 && angle < 90)
        {
            weaponList[actualWeapon].transform.localScale = new Vector2(1, 1);
        }
        else
        {
            weaponList[actualWeapon].transform.localScale = new Vector2(1, -1);
        }
    }

    void Shoot()
    {
        // Use runs every frame the button is held, and the gun decides whether a shot fires.
        if (Input.GetKey(KeyCode.Mouse0))
        {
            weaponList[actualWeapon].Use();
        }
    }

    void Laser()
    {
        // The ray starts 0.4 units along the weapon's right and reaches 1000 units; on a miss the
        // laser is drawn the full 1000 units.
        RaycastHit2D hit = Physics2D.Raycast(weaponList[actualWeapon].transform.position + weaponList[actualWeapon].transform.right * .4f, weaponList[actualWeapon].transform.right, 1000f);

        if (hit.collider != null)
        {
            laser.positionCount = 2;
            laser.SetPosition(0, weaponList[actualWeapon].transform.position + weaponList[actualWeapon].transform.right * .4f);
            laser.SetPosition(1, hit.point);
        }
        else
        {
            laser.positionCount = 2;
            laser.SetPosition(0, weaponList[actualWeapon].transform.position + weaponList[actualWeapon].transform.right * .4f);
            laser.SetPosition(1, weaponList[actualWeapon].transform.position + weaponList[actualWeapon].transform.right * 1000f);
        }

        Debug.DrawRay(weaponList[actualWeapon].transform.position + weaponList[actualWeapon].transform.right * .4f, weaponList[actualWeapon].transform.right);
    }

    void CreateAttachments()
    {
        // An out-of-range weapon index skips attachments entirely.
        if (actualWeapon < 0 || actualWeapon >= weaponList.Length)
            return;

        // Items that are not a Gun get no attachments.
        Gun currentGun = weaponList[actualWeapon] as Gun;

        if (currentGun != null)
        {
            CreateAttachmentIfCompatible(currentGun, AttachmentType.Cross, currentGun.cross, actualCross, GetAttachmentSprite(weaponCustomization.crossAttachments, actualCross));
            CreateAttachmentIfCompatible(currentGun, AttachmentType.Handle, currentGun.handle, actualHandle, GetAttachmentSprite(weaponCustomization.handleAttachments, actualHandle));
            CreateAttachmentIfCompatible(currentGun, AttachmentType.Sight, currentGun.sight, actualSight, GetAttachmentSprite(weaponCustomization.sightAttachments, actualSight));
            CreateAttachmentIfCompatible(currentGun, AttachmentType.Silencer, currentGun.silencer, actualSilencer, GetAttachmentSprite(weaponCustomization.silencerAttachments, actualSilencer));
        }
    }

    Sprite GetAttachmentSprite(IList<Attachment> attachments, int index)
    {
        // A missing list or an out-of-range index returns null, and the slot is then skipped.
        if (attachments == null || index < 0 || index >= attachments.Count)
            return null;

        return attachments[index].sprite;
    }

    void CreateAttachmentIfCompatible(Gun currentGun, AttachmentType type, Transform parent, int actualValue, Sprite sprite)
    {
        // Example: actualSight 2 on a gun with a sight mount and a sprite at entry 2 adds a child
        // sprite at the mount's origin, drawn at sorting order 2.
        if (currentGun.IsCompatible(type) && actualValue != 0 && sprite != null)
        {
            GameObject attachment = new GameObject(type.ToString());
            attachment.transform.SetParent(parent);
            attachment.transform.localPosition = Vector3.zero;
            SpriteRenderer spriteRenderer = attachment.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.sortingOrder = 2;
        }
    }

    public void Damage(float value)
    {
        // Each client subtracts the damage from its own copy, so all health bars stay in step.
        pv.RPC("RPC_Damage", RpcTarget.All, value, pv.Owner);
    }

    [PunRPC]
    void RPC_Damage(float value, Player player)
    {
        health -= value;

        // Die runs on each client, before the clamp, whenever health reaches zero or below.
        if (health <= 0)
        {
            Die();
        }

        health = Mathf.Clamp(health, 0, maxHealth);
        healthSlider.value = health;
    }

    void Die()
    {
        playerManager.Die();
    }

    public void Heal(float value)
    {
        pv.RPC("RPC_Heal", RpcTarget.All, value);
    }

    [PunRPC]
    void RPC_Heal(float value)
    {
        // Healing is capped at the starting health.
        health += value;

        health = Mathf.Clamp(health, 0, maxHealth);
        healthSlider.value = health;
    }

}
