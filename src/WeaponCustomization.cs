/*
 * Loadout screen that lets the player pick a weapon from the PlayerController's weapon list and
 * one attachment per slot, and previews the result. Awake builds the four slot lists, Start
 * restores saved indices, and the arrow buttons cycle an index; after each of the last two,
 * ChangeWeapon refreshes the images, resets slots the gun cannot take and saves to PlayerPrefs.
 * Each frame Update eases four stat sliders toward values that the getters compute as the gun's
 * base stat plus the summed attachment bonuses, clamped. PlayerManager reads the actual* indices
 * when spawning a controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;

public class WeaponCustomization : MonoBehaviour
{
    [Header("Settings")]
    public Gradient colorGradient;
    public float sliderSpeed;

    /// <summary>
    /// Indices into playerController.weaponList and into the matching attachment list. In the lists
    /// built by Awake, noneAttachment sits at index 0, which is the value a slot falls back to when
    /// the gun cannot take it.
    /// </summary>
    [HideInInspector]
    public int actualWeapon;
    public int actualCross, actualHandle, actualSight, actualSilencer;
    
    /// <summary>
    /// Awake appends noneAttachment and then every loaded attachment of the matching type, so with
    /// an empty serialized list, index 0 means no attachment.
    /// </summary>
    public List<Attachment> crossAttachments = new List<Attachment>();
    public List<Attachment> handleAttachments = new List<Attachment>();
    public List<Attachment> sightAttachments = new List<Attachment>();
    public List<Attachment> silencerAttachments = new List<Attachment>();

    
    #region References

    [Header("References")]
    public Image weaponImage;

    public Image crossImage;

    public Image handleImage;

    public Image sightImage;

    public Image silencerImage;

    public PlayerController playerController;
    
    [Space(10)]
    public TMP_Text weaponName;

    public Slider bulletSpeedSlider;

    public TMP_Text bulletSpeedText;

    public Slider bulletDamageSlider;

    public TMP_Text bulletDamageText;

    public Slider fireRateSlider;

    public TMP_Text fireRateText;
    
    public Slider fireSpreadSlider;
    
    public TMP_Text fireSpreadText;
    
    #endregion

    [Space(10)]
    public Attachment noneAttachment;

    /// <summary>
    /// Set once a stat refresh in Update throws; from then on the sliders and texts are no longer
    /// refreshed.
    /// </summary>
    private bool desactivated = false;

    #region Mono

    void Awake()
    {
        // Loads every Attachment asset under the Resources folder Attachments. An attachment whose
        // type matches none of the four slots is not added to any list.
        Attachment[] attachments = Resources.LoadAll<Attachment>("Attachments/");

        crossAttachments.Add(noneAttachment);
        handleAttachments.Add(noneAttachment);
        sightAttachments.Add(noneAttachment);
        silencerAttachments.Add(noneAttachment);
        
        foreach (var attachment in attachments)
        {
            if (attachment.type == AttachmentType.Cross)
                crossAttachments.Add(attachment);
            else if (attachment.type == AttachmentType.Handle)
                handleAttachments.Add(attachment);
            else if (attachment.type == AttachmentType.Sight)
                sightAttachments.Add(attachment);
            else if (attachment.type == AttachmentType.Silencer)
                silencerAttachments.Add(attachment);
        }
    }

    void Start()
    {
        // Saved indices are strings written by ChangeWeapon and parsed back. A missing key leaves
        // that field at its current value.
        if (PlayerPrefs.HasKey("weapon"))
        {
            actualWeapon = int.Parse(PlayerPrefs.GetString("weapon"));
        }
        
        if (PlayerPrefs.HasKey("cross"))
        {
            actualCross = int.Parse(PlayerPrefs.GetString("cross"));
        }
        
        if (PlayerPrefs.HasKey("handle"))
        {
            actualHandle = int.Parse(PlayerPrefs.GetString("handle"));
        }

        if (PlayerPrefs.HasKey("sight"))
        {
            actualSight = int.Parse(PlayerPrefs.GetString("sight"));
        }

        if (PlayerPrefs.HasKey("silencer"))
        {
            actualSilencer = int.Parse(PlayerPrefs.GetString("silencer"));
        }

        ChangeWeapon();
    }

    void Update()
    {
        // Only guns have stats to show; while a non-gun is selected, the sliders keep their last
        // values.
        if (GetActualWeapon() is Gun && !desactivated)
        {
            try
            {
                ChangeSlider(bulletSpeedSlider, GetBulletSpeed(), false);
                ChangeSlider(bulletDamageSlider, GetBulletDamage(), false);
                // Fire rate and spread pass inverted as true, so a lower value fills more of the
                // slider.
                ChangeSlider(fireRateSlider, GetFireRate(), true);
                ChangeSlider(fireSpreadSlider, GetFireSpread(), true);
                
                bulletSpeedText.text = GetBulletSpeed().ToString();
                bulletDamageText.text = GetBulletDamage().ToString();
                fireRateText.text = GetFireRate().ToString();
                fireSpreadText.text = GetFireSpread().ToString();
            }
            catch
            {
                // Any exception in the block sets this flag, which turns these refreshes off
                // permanently.
                desactivated = true;
            }
        }
    }
    
    #endregion

    #region Metier

    #region Stats

    /// <summary>
    /// Sums one stat over the four currently selected attachments, one per slot, using a selector
    /// such as a =&gt; a.bulletSpeedAddition. A slot at noneAttachment contributes whatever that
    /// asset's field holds.
    /// </summary>
    float GetAttachmentModifier(System.Func<Attachment, float> selectFunc)
    {
        return selectFunc(crossAttachments[actualCross]) +
               selectFunc(handleAttachments[actualHandle]) +
               selectFunc(sightAttachments[actualSight]) +
               selectFunc(silencerAttachments[actualSilencer]);
    }
    
    #endregion
        
    #region UI Updates

    #region Button

    /// <summary>
    /// type chooses what to cycle: 0 weapon, 1 cross, 2 handle, 3 sight, 4 silencer. Any other
    /// value changes nothing but still refreshes and saves.
    /// </summary>
    public void OnLeftArrowPressed(int type)
    {
        switch (type)
        {
            case 0:
                // Adding the length before the modulo keeps the result non-negative, so stepping
                // left from 0 wraps to the last entry, e.g. (0 - 1 + 4) % 4 = 3 with four weapons.
                actualWeapon = (actualWeapon - 1 + playerController.weaponList.Length) % playerController.weaponList.Length;
                break;
            case 1:
                actualCross = (actualCross - 1 + crossAttachments.Count) % crossAttachments.Count;
                break;
            case 2:
                actualHandle = (actualHandle - 1 + handleAttachments.Count) % handleAttachments.Count;
                break;
            case 3:
                actualSight = (actualSight - 1 + sightAttachments.Count) % sightAttachments.Count;
                break;
            case 4:
                actualSilencer = (actualSilencer - 1 + silencerAttachments.Count) % silencerAttachments.Count;
                break;
        }
        
        ChangeWeapon();
    }

    public void OnRightArrowPressed(int type)
    {
        switch (type)
        {
            case 0:
                // Stepping right wraps past the end, e.g. (3 + 1 + 4) % 4 = 0 with four weapons.
                actualWeapon = (actualWeapon + 1 + playerController.weaponList.Length) % playerController.weaponList.Length;
                break;
            case 1:
                actualCross = (actualCross + 1 + crossAttachments.Count) % crossAttachments.Count;
                break;
            case 2:
                actualHandle = (actualHandle + 1 + handleAttachments.Count) % handleAttachments.Count;
                break;
            case 3:
                actualSight = (actualSight + 1 + sightAttachments.Count) % sightAttachments.Count;
                break;
            case 4:
                actualSilencer = (actualSilencer + 1 + silencerAttachments.Count) % silencerAttachments.Count;
                break;
        }

        ChangeWeapon();
    }

    /// <summary>
    /// Attachments are processed only for guns; for other items the attachment indices keep their
    /// values but are still saved.
    /// </summary>
    void ChangeWeapon()
    {
        weaponName.text = GetActualWeapon().name;
        weaponImage.sprite = GetActualWeapon().image.sprite;
        weaponImage.SetNativeSize();

        if (GetActualWeapon() is Gun)
        {
            ProcessAttachment(AttachmentType.Cross, crossImage, crossAttachments, ref actualCross);
            ProcessAttachment(AttachmentType.Handle, handleImage, handleAttachments, ref actualHandle);
            ProcessAttachment(AttachmentType.Sight, sightImage, sightAttachments, ref actualSight);
            ProcessAttachment(AttachmentType.Silencer, silencerImage, silencerAttachments, ref actualSilencer);
        }
        
        // Every index is saved on each change, and Start reads these keys back on the next run.
        PlayerPrefs.SetString("weapon", actualWeapon.ToString());
        PlayerPrefs.SetString("cross", actualCross.ToString());
        PlayerPrefs.SetString("handle", actualHandle.ToString());
        PlayerPrefs.SetString("sight", actualSight.ToString());
        PlayerPrefs.SetString("silencer", actualSilencer.ToString());
    }

    private void ProcessAttachment(AttachmentType type, Image attachmentImage, List<Attachment> attachments, ref int actualAttachment)
    {
        // GetActualGun is non-null here, since ChangeWeapon calls this method only when the weapon
        // is a Gun.
        bool isCompatible = GetActualGun().IsCompatible(type);
        // Hides the slot's whole UI group, the image's parent, when the gun cannot take this
        // attachment type.
        attachmentImage.transform.parent.gameObject.SetActive(isCompatible);

        // Because the index is passed by ref, this reset writes back into the caller's field, so
        // an incompatible slot is saved as index 0.
        if (!isCompatible) 
            actualAttachment = 0; // Remise a zero de l'attachement

        attachmentImage.sprite = attachments[actualAttachment].sprite;
        attachmentImage.SetNativeSize();
    }
    
    /// <summary>
    /// Eases the slider toward target by the fraction sliderSpeed on each call. For example, with
    /// sliderSpeed 0.1, a slider at 0 heading for 50 reads 5 after one frame.
    /// </summary>
    void ChangeSlider(Slider slider, float target, bool inverted)
    {
        var actualGun = GetActualWeapon() as Gun; // Une seule conversion de type pour plus de performance

        if (actualGun != null)
        {
            // The fire-rate slider is matched by GameObject name; for a sword-type gun it is eased
            // toward zero instead of the computed rate.
            if (slider.name == "FireRateSlider" && actualGun.gunType == GunType.Sword)
            {
                slider.value = Mathf.Lerp(slider.value, 0, sliderSpeed);
            }
            else
            {
                if (inverted)
                {
                    // E.g. with maxValue 10 and a fire rate of 3, the slider aims at 7, so a lower
                    // rate shows as a fuller bar.
                    slider.value = Mathf.Lerp(slider.value, slider.maxValue - target, sliderSpeed);
                }
                else
                {
                    slider.value = Mathf.Lerp(slider.value, target, sliderSpeed);
                }
            }

            // Colours the fill by sampling colorGradient at the slider's fraction of its maximum.
            slider.fillRect.GetComponent<Image>().color = colorGradient.Evaluate(slider.value / slider.maxValue);
        }
    }


    #endregion
    
    #endregion

    #endregion

    #region Getters

    public Item GetActualWeapon()
    {
        // actualWeapon must be a valid index into weaponList; ChangeWeapon, Update and every
        // getter go through this call.
        return playerController.weaponList[actualWeapon];
    }

    /// <summary>
    /// Returns null when the selected item is not a Gun.
    /// </summary>
    public Gun GetActualGun()
    {
        if (GetActualWeapon() is Gun)
        {
            return (Gun)GetActualWeapon();
        }
        else
        {
            return null;
        }
    }

    public int GetBulletSpeed()
    {
        if (GetActualWeapon() is Gun)
        {
            var actualGun = GetActualWeapon() as Gun;

            // Base stat plus attachment bonuses, clamped to 0..100 and then truncated, e.g. 80 +
            // 30 gives 100, and 12.7 gives 12.
            return (int)Mathf.Clamp(actualGun.bulletSpeed  + GetAttachmentModifier(a => a.bulletSpeedAddition), 0, 100);
        }

        return 0;
    }

    public int GetBulletDamage()
    {
        if (GetActualWeapon() is Gun)
        {
            var actualGun = GetActualWeapon() as Gun;

            return (int)Mathf.Clamp(actualGun.bulletDamage + GetAttachmentModifier(a => a.bulletDamageAddition), 0, 100);
        }

        return 0;
    }

    public float GetFireRate()
    {
        if (GetActualWeapon() is Gun)
        {
            var actualGun = GetActualWeapon() as Gun;

            // Unlike the other stat getters, fire rate stays a float, clamped to 0..10.
            return Mathf.Clamp(actualGun.fireRate + GetAttachmentModifier(a => a.fireRateAddition), 0, 10f);
        }

        return 0;
    }
    
    public int GetFireSpread()
    {
        if (GetActualWeapon() is Gun)
        {
            var actualGun = GetActualWeapon() as Gun;

            return (int)Mathf.Clamp(actualGun.fireSpread + GetAttachmentModifier(a => a.fireSpreadAddition), 0, 90);
        }

        return 0;
    }

    #endregion
}
