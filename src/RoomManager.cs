using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Yet another unity singleton that instantiates the Player Manager
/// </summary>
public class RoomManager : MonoBehaviourPunCallbacks
{
    public static RoomManager Instance;

    /// <summary>
    /// Destroys itself if another room manager already exists
    /// </summary>
    void Awake()
    {
        // A second copy arriving with a reloaded scene destroys itself, so only the first instance
        // survives scene loads.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    /// <summary>
    /// Add this script to the OnSceneLoaded callbacks
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        // The scene callback is tied to enable and disable so a disabled or destroyed manager
        // stops spawning player managers.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    
    /// <summary>
    /// Remove this script from the OnSceneLoaded callbacks
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    
    /// <summary>
    /// Instantiate the player manager when the scene with build index 1 is loaded
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Each client spawns its own networked player manager whenever scene 1 loads, including on
        // reload.
        if (scene.buildIndex == 1)
            PhotonNetwork.Instantiate("PlayerManager", Vector3.zero, Quaternion.identity);
    }
}
