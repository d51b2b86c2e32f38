/*
 * Moves a networked missile and resolves its hits. Only the owner updates it. Speed switches from
 * missileStartSpeed to missileAfterSpeed once missileStartTime counts down, and a line sweep from
 * the previous position finds colliders. A hit on another player deals missileDamage, and any hit
 * that is not on the firer's own player broadcasts RPC_BulletHit and destroys the missile over the
 * network.
 */
using UnityEngine;
using Photon.Pun;

public class MissileInfo : MonoBehaviour
{
    [HideInInspector]
    public float missileStartSpeed;
    [HideInInspector]
    public float missileAfterSpeed;
    [HideInInspector]
    public float missileStartTime;
    [HideInInspector]
    public float missileDamage;

    [HideInInspector]
    public float missileExplosionRange;

    [HideInInspector]
    public ParticleSystem bulletHitEffect;
    private float actualSpeed;

    private Vector2 previousPosition;

    PhotonView pv;

    void Awake()
    {
        pv = GetComponent<PhotonView>();

        // Six spawn values come in this order: start speed, after speed, start time, damage and
        // range as boxed floats, then the effect's resource name.
        missileStartSpeed = (float)pv.InstantiationData[0];
        missileAfterSpeed = (float)pv.InstantiationData[1];
        missileStartTime = (float)pv.InstantiationData[2];
        missileDamage = (float)pv.InstantiationData[3];
        missileExplosionRange = (float)pv.InstantiationData[4];

        string bulletHitEffectName = (string)pv.InstantiationData[5];
        bulletHitEffect = Resources.Load<ParticleSystem>(bulletHitEffectName);

        actualSpeed = missileStartSpeed;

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

        // Example: with start time 0.5, start speed 5 and after speed 20, the missile moves 5
        // units per second for half a second, then 20.
        missileStartTime -= Time.deltaTime;

        if (missileStartTime <= 0)
        {
            actualSpeed = missileAfterSpeed;
        }

        transform.position += transform.right * actualSpeed * Time.deltaTime;

        RaycastHit2D hit = Physics2D.Linecast(previousPosition, transform.position);

        if (hit.collider != null)
        {
            if (hit.collider.TryGetComponent(out PlayerController playerController))
            {
                // Hits on the firer's own player are ignored and the missile flies on.
                if (!playerController.pv.IsMine)
                {
                    pv.RPC("RPC_BulletHit", RpcTarget.All, hit.point, hit.normal);
                    playerController.Damage(missileDamage);
                    PhotonNetwork.Destroy(gameObject);
                }
            }
            else
            {
                pv.RPC("RPC_BulletHit", RpcTarget.All, hit.point, hit.normal);
                PhotonNetwork.Destroy(gameObject);
            }
        }

        previousPosition = transform.position;
    }

    [PunRPC]
    void RPC_BulletHit(Vector2 hitPoint, Vector2 hitNormal)
    {
        ParticleSystem bulletHit = Instantiate(bulletHitEffect, hitPoint + hitNormal * .1f, Quaternion.identity);
        Destroy(bulletHit.gameObject, 1);
        // Only the owner calls Play, which already reaches every client, so the explosion sounds
        // once per client.
        if (pv.IsMine)
            AudioManager.Instance.Play("Explosion");
        ShakeManager.Instance.Shake(.1f, .2f);
    }
}
