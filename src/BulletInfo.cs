/*
 * Moves a networked bullet and resolves its hits. Only the owning client advances it, sweeping a
 * line from last frame's position to the current one. When the sweep hits another player or any
 * non-player collider, the bullet broadcasts RPC_BulletHit, damages a player it hit and is
 * destroyed over the network.
 */
using UnityEngine;
using Photon.Pun;

public class BulletInfo : MonoBehaviour
{
    [HideInInspector]
    public int bulletSpeed;
    [HideInInspector]
    public int bulletDamage;
    [HideInInspector]
    public ParticleSystem bulletHitEffect;

    private Vector2 previousPosition;

    PhotonView pv;

    void Awake()
    {
        pv = GetComponent<PhotonView>();

        // The order must match the spawn data built in Gun.Shoot: speed, damage, then effect name.
        // The (int) unboxing needs boxed ints.
        bulletSpeed = (int)pv.InstantiationData[0];
        bulletDamage = (int)pv.InstantiationData[1];
        string bulletHitEffectName = (string)pv.InstantiationData[2];

        bulletHitEffect = Resources.Load<ParticleSystem>(bulletHitEffectName);

        previousPosition = transform.position;
    }

    void Start()
    {
        previousPosition = transform.position;
    }

    void Update()
    {
        if (!pv.IsMine)
            return;

        transform.position += transform.right * bulletSpeed * Time.deltaTime;

        // The linecast covers the whole step, so a fast bullet cannot pass through a thin collider
        // between frames.
        RaycastHit2D hit = Physics2D.Linecast(previousPosition, transform.position);

        if (hit.collider != null)
        {
            if (hit.collider.TryGetComponent(out PlayerController playerController))
            {
                // Hits on the shooter's own player are ignored and the bullet keeps flying.
                if (!playerController.pv.IsMine)
                {
                    pv.RPC("RPC_BulletHit", RpcTarget.All, hit.point, hit.normal, true);
                    playerController.Damage(bulletDamage);
                    PhotonNetwork.Destroy(gameObject);
                }
            }
            else
            {
                pv.RPC("RPC_BulletHit", RpcTarget.All, hit.point, hit.normal, false);
                PhotonNetwork.Destroy(gameObject);
            }
        }

        previousPosition = transform.position;
    }

    [PunRPC]
    void RPC_BulletHit(Vector2 hitPoint, Vector2 hitNormal, bool blood)
    {
        ParticleSystem bulletHit = Instantiate(bulletHitEffect, hitPoint + hitNormal * 0.1f, Quaternion.identity);
        Destroy(bulletHit.gameObject, 1);

        if (blood)
        {
            ParticleSystem.MainModule main = bulletHit.main;
            main.startColor = Color.red;
            // Only the owner calls Play, which itself reaches every client, so each sound plays
            // once per client.
            if (pv.IsMine)
                AudioManager.Instance.Play("Hit");
        }
        else if (pv.IsMine)
        {
            AudioManager.Instance.Play("WallHit");
        }

        ShakeManager.Instance.Shake(.1f, .05f);
    }
}
