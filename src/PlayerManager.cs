/*
 * Owns one player's networked lifecycle: on the owning client it spawns a PlayerController through
 * Photon. It passes this view's ViewID and the current loadout indices, read from the
 * WeaponCustomization on the RoomManager singleton, as instantiation data. Die, again only for the
 * owner, broadcasts a death effect, destroys the controller network-wide and spawns a fresh one.
 */
using Photon.Pun;
using UnityEngine;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour
{
    #region References

    [Header("Settings")]
    public float backgroundSpeed;
    
    [Header("References")]
    public ParticleSystem dieEffect;

    public GameObject background;
    
    private List<GameObject> backgrounds = new List<GameObject>();

    private PhotonView pv;

    private GameObject playerController;

    private WeaponCustomization weaponCustomization;
    
    #endregion
    
    #region Mono

    private void Awake()
    {
        this.pv = this.GetComponent<PhotonView>();
    }

    private void Start()
    {
        weaponCustomization = RoomManager.Instance.GetComponent<WeaponCustomization>();

        if (pv.IsMine)
        {
            CreateController();
        }
    }
    
    #endregion

    #region Metier

    private void CreateController()
    {
        playerController = PhotonNetwork.Instantiate("PlayerController", Vector3.zero, Quaternion.identity, 0, new object[] {pv.ViewID, weaponCustomization.actualWeapon, weaponCustomization.actualCross, weaponCustomization.actualHandle, weaponCustomization.actualSight, weaponCustomization.actualSilencer});
    }

    public void Die()
    {
        if (pv.IsMine)
        {
            // The position is read before PhotonNetwork.Destroy removes the controller. Each
            // client's effect instance is destroyed after two seconds.
            pv.RPC("RPC_DieEffect", RpcTarget.All, (Vector2)(playerController.transform.position));
            PhotonNetwork.Destroy(playerController);
            CreateController();
        }
    }

    [PunRPC]
    void RPC_DieEffect(Vector2 position)
    {
        Destroy(Instantiate(dieEffect, position, Quaternion.identity), 2f);
    }
    
    #endregion
}
