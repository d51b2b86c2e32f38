/*
 * Rocket-launcher item whose Use fires a networked missile on a fresh left-click once the
 * cooldown, counted down every frame, has reached zero.
 */
using Photon.Pun;
using UnityEngine;

public class RPG : Other
{
    #region Stats
    
    [Header("Stats")]
    public float missileStartSpeed;
    public float missileAfterSpeed;
    public float missileStartTime;
    public float missileDamage;
    public float missileExplosionRange;
    public float fireRate;
    float cooldown;
    
    #endregion
    
    [Header("References")]
    public GameObject rpgMissile;

    public ParticleSystem missileHitEffect;

    #region Mono

    void Update()
    {
        cooldown -= Time.deltaTime;
    }

    #endregion

    public override void Use()
    {
        Shoot();
    }

    public void Shoot()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0) && cooldown <= 0)
        {
            cooldown = fireRate;

            AudioManager.Instance.Play("RPGShoot");

            // The missile spawns half a unit along the launcher's right axis. It receives its
            // stats and the hit-effect prefab name, with any "(Clone)" suffix stripped, as
            // instantiation data so every client builds it alike.
            PhotonNetwork.Instantiate(rpgMissile.name, transform.position + transform.right * 0.5f, transform.rotation, 0, new object[]{missileStartSpeed, missileAfterSpeed, missileStartTime, missileDamage, missileExplosionRange, missileHitEffect.name.Replace("(Clone)", "")});
        }
    }
}
