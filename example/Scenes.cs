// What the Unity editor's scenes and prefabs hold, built in code: the prefabs, the attachments and the
// two scenes (0: menu, 1: game), registered with the engine stand-in. Sprites and clips are blank
// placeholders.
using System.Linq;
using System.Reflection;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Prefabs built once by Register and used by BuildMenu, which runs on every load of scene 0.
    /// </summary>
    static PlayerController playerPrefab;
    static GameObject roomListItemPrefab, playerListItemPrefab;
    static Attachment noneAttachment;

    /// <summary>
    /// Builds each prefab once into Resources, under the name that Resources.Load and the network
    /// spawn look up, and then sets the scene builders. The effects, bullet and missile come first
    /// because the weapons refer to them.
    /// </summary>
    public static void Register()
    {
        ParticleSystem hitEffect = Effect("HitEffect"), explosion = Effect("Explosion"), dieEffect = Effect("DieEffect");

        GameObject bullet = Make("Bullet");
        // The network spawn reads and sets the PhotonView of whatever it copies, so each prefab
        // spawned by name carries one.
        bullet.AddComponent<PhotonView>();
        bullet.AddComponent<BulletInfo>();
        bullet.AddComponent<DestroyAfter>().delay = 3;
        Resources.Add("Bullet", bullet);

        GameObject missile = Make("Missile");
        missile.AddComponent<PhotonView>();
        missile.AddComponent<MissileInfo>();
        missile.AddComponent<DestroyAfter>().delay = 5;
        Resources.Add("Missile", missile);

        GameObject manager = Make("PlayerManager");
        manager.AddComponent<PhotonView>();
        manager.AddComponent<PlayerManager>().dieEffect = dieEffect;
        Resources.Add("PlayerManager", manager);

        GameObject player = Make("PlayerController");
        player.AddComponent<PhotonView>();
        player.AddComponent<Rigidbody2D>();
        // The player's solid body is a 1 by 2 box centred on it, so its feet are at local y -1.
        Box(player, 1, 2, 0, false);
        playerPrefab = player.AddComponent<PlayerController>();
        playerPrefab.health = 100;
        playerPrefab.speed = 5;
        playerPrefab.moveLearping = 0.1f;
        playerPrefab.jumpForce = 8;
        player.AddComponent<AudioListener>();
        // A trigger 0.8 wide and 0.2 high that straddles the feet, from y -1.1 to -0.9. It shares
        // the player's Rigidbody2D, so the physics step never pairs it with the player's own box.
        Box(Make("GroundCheck", player.transform), 0.8f, 0.2f, -1, true).gameObject.AddComponent<GroundCheck>();
        // Spans x -0.7 to 0.7 and y -1.0 to -0.7, reaching 0.2 past each side of the body at foot
        // height.
        Box(Make("StepCheck", player.transform), 1.4f, 0.3f, -0.85f, true).gameObject.AddComponent<StepCheck>();
        RPG rpg = Weapon<RPG>("RPG", player);
        rpg.missileStartSpeed = 5;
        rpg.missileAfterSpeed = 20;
        rpg.missileStartTime = 0.3f;
        rpg.missileDamage = 60;
        rpg.missileExplosionRange = 2;
        rpg.fireRate = 1;
        rpg.rpgMissile = missile;
        rpg.missileHitEffect = explosion;
        // Host shows the first active weapon in this order. The rifle has speed 80, damage 20,
        // fire rate 0.2, spread 5 and all four slots; the sword has only a handle slot.
        playerPrefab.weaponList = new Item[]
        {
            MakeGun("Rifle", player, GunType.SemiAuto, 80, 20, 0.2f, 5, bullet, hitEffect, "cross", "handle", "sight", "silencer"),
            MakeGun("Sword", player, GunType.Sword, 10, 50, 0.8f, 0, bullet, hitEffect, "handle"),
            rpg
        };
        Slider health = Add<Slider>("HealthBar", player.transform);
        health.fillRect = Add<Image>("Fill", health.transform).transform;
        UsernameDisplay username = Add<UsernameDisplay>("Username", player.transform);
        username.playerPv = player.GetComponent<PhotonView>();
        username.text = Add<TMP_Text>("Text", username.transform);
        Resources.Add("PlayerController", player);

        roomListItemPrefab = Make("RoomListItem");
        roomListItemPrefab.AddComponent<RoomListItem>().text = roomListItemPrefab.AddComponent<TMP_Text>();
        Resources.Add("RoomListItem", roomListItemPrefab);
        playerListItemPrefab = Make("PlayerListItem");
        playerListItemPrefab.AddComponent<PlayerListItem>().text = playerListItemPrefab.AddComponent<TMP_Text>();
        Resources.Add("PlayerListItem", playerListItemPrefab);

        // Not put in Resources; it reaches WeaponCustomization only through BuildMenu.
        noneAttachment = new Attachment { name = "None", sprite = Blank("None") };
        // The numbers are additions to bullet speed, damage, fire rate and spread, in that order.
        // For example, Scope adds 30 speed and 0.1 fire rate and takes 3 off spread.
        Attach("Bayonet", AttachmentType.Cross, 0, 10, 0, 0);
        Attach("Grip", AttachmentType.Handle, 0, 0, -0.1f, -2);
        Attach("RedDot", AttachmentType.Sight, 0, 0, 0, -1);
        Attach("Scope", AttachmentType.Sight, 30, 0, 0.1f, -3);
        Attach("Suppressor", AttachmentType.Silencer, -10, -5, 0, -10);

        // Builders are keyed by build index: LoadScene(0) runs BuildMenu, and LoadScene(1), which
        // PhotonNetwork.LoadLevel(1) also reaches, runs BuildGame.
        SceneManager.builders[0] = BuildMenu;
        SceneManager.builders[1] = BuildGame;
    }

    /// <summary>
    /// Builds the whole menu scene on each load. The Menu helper finds a menu by its object name,
    /// the menuName plus "Menu", so it works only after the loop below.
    /// </summary>
    static void BuildMenu()
    {
        Launcher launcher = Add<Launcher>("Launcher");
        Transform Menu(string name) => GameObject.Find(name + "Menu").transform;
        foreach (string name in new[] { "Loading", "Title", "Create", "Find", "Room", "Error", "Customize" })
            Add<Menu>(name + "Menu").menuName = name;
        launcher.loadingText = Add<TMP_Text>("LoadingText", Menu("Loading"));
        launcher.roomNameInputField = Add<TMP_InputField>("RoomNameInput", Menu("Create"));
        launcher.errorText = Add<TMP_Text>("ErrorText", Menu("Error"));
        launcher.roomNameText = Add<TMP_Text>("RoomNameText", Menu("Room"));
        launcher.roomListContent = Make("RoomListContent", Menu("Find")).transform;
        launcher.roomListItemPrefab = roomListItemPrefab;
        launcher.playerListContent = Make("PlayerListContent", Menu("Room")).transform;
        launcher.playerListItemPrefab = playerListItemPrefab;
        // A bare object: Host judges whether it can be pressed only by whether it is active.
        launcher.startGameButton = Make("StartGameButton", Menu("Room"));

        Add<PlayerNameManager>("PlayerNameManager").usernameInput = Add<TMP_InputField>("UsernameInput", Menu("Title"));

        GameObject roomManager = Make("RoomManager");
        roomManager.AddComponent<RoomManager>();
        WeaponCustomization custom = roomManager.AddComponent<WeaponCustomization>();
        custom.colorGradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(new Color(0, 1, 0), 1) } };
        custom.sliderSpeed = 0.2f;
        custom.playerController = playerPrefab;
        custom.noneAttachment = noneAttachment;
        Transform customize = Menu("Customize");
        custom.weaponImage = Add<Image>("WeaponImage", customize);
        custom.weaponName = Add<TMP_Text>("WeaponName", customize);
        // Sets crossImage, handleImage, sightImage and silencerImage. Each Image sits under its
        // own slot object, whose active state is what Host reports as a shown slot.
        foreach (string slot in new[] { "cross", "handle", "sight", "silencer" })
            Set(custom, slot + "Image", Add<Image>("Image", Make(slot + "Slot", customize).transform));
        foreach (var (stat, max) in new[] { ("bulletSpeed", 100f), ("bulletDamage", 100f), ("fireRate", 10f), ("fireSpread", 90f) })
        {
            // For example, the stat bulletSpeed makes BulletSpeedSlider with maximum 100, stored
            // in bulletSpeedSlider, and a text stored in bulletSpeedText.
            Slider slider = Add<Slider>(char.ToUpper(stat[0]) + stat.Substring(1) + "Slider", customize);
            slider.maxValue = max;
            slider.fillRect = Add<Image>("Fill", slider.transform).transform;
            Set(custom, stat + "Slider", slider);
            Set(custom, stat + "Text", Add<TMP_Text>(stat + "Text", customize));
        }

        // As the editor does when autoFindMenus is ticked with every menu shown; then all but Loading close.
        MenuManager menuManager = Add<MenuManager>("MenuManager");
        menuManager.autoFindMenus = true;
        // Sent only after all seven Menu objects above exist, so they are there to be found.
        menuManager.gameObject.SendMessage("OnValidate");
        foreach (Menu menu in menuManager.menus)
            if (menu.menuName == "Loading")
                menu.Open();
            else
                menu.Close();

        DropdownSample sample = Add<DropdownSample>("DropdownSample");
        Set(sample, "text", Add<TextMeshProUGUI>("Text", sample.transform));
        Set(sample, "dropdownWithoutPlaceholder", Add<TMP_Dropdown>("Dropdown", sample.transform));
        Set(sample, "dropdownWithPlaceholder", Add<TMP_Dropdown>("DropdownWithPlaceholder", sample.transform)).value = -1;
    }

    static void BuildGame()
    {
        GameObject cam = Make("Main Camera");
        // The MainCamera tag is what lets Camera.main, which Host reads, find this camera.
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<ShakeManager>();

        GameObject audio = Make("AudioManager");
        audio.AddComponent<PhotonView>();
        audio.AddComponent<AudioManager>().sounds = new[] { "GunShoot", "RPGShoot", "Hit", "WallHit", "Explosion" }
            .Select(n => new Sound { name = n, clip = new AudioClip { name = n }, volume = 0.8f }).ToArray();

        Add<Image>("WeaponShow");
        Add<LineRenderer>("Laser");
        // The ground is 40 by 1 at y -1.5, so its top is at y -1. The wall spans y -1 to 9 at x
        // 10. The step is 1 by 1 at (4, -0.5) and stands on the ground from y -1 to 0.
        Box(Make("Ground", null, 0, -1.5f), 40, 1, 0, false);
        Box(Make("Wall", null, 10, 4), 1, 10, 0, false);
        GameObject step = Make("Step", null, 4, -0.5f);
        step.tag = "Step";
        Box(step, 1, 1, 0, false);
    }

    /// <summary>
    /// Parents first and then sets the local position, so x and y are relative to the parent, or to
    /// the world when there is none.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static Sprite Blank(string name) => new Sprite { name = name };

    // Sets a field by name, private [SerializeField] ones included.
    static T Set<T>(object target, string field, T value)
    {
        // A name that matches no field makes GetField return null, so SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return value;
    }

    static Collider2D Box(GameObject g, float width, float height, float y, bool trigger)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.offset = new Vector2(0, y);
        box.isTrigger = trigger;
        return box;
    }

    static ParticleSystem Effect(string name)
    {
        GameObject effect = Make(name);
        ParticleSystem particles = effect.AddComponent<ParticleSystem>();
        Resources.Add(name, effect);
        return particles;
    }

    static T Weapon<T>(string name, GameObject player) where T : Item, new()
    {
        T weapon = Add<T>(name, player.transform);
        weapon.transform.localPosition = new Vector3(0.3f, 0.3f);
        weapon.image = weapon.gameObject.AddComponent<SpriteRenderer>();
        weapon.image.sprite = Blank(name);
        return weapon;
    }

    static Gun MakeGun(string name, GameObject player, GunType type, float speed, float damage, float fireRate, float spread,
        GameObject bullet, ParticleSystem hitEffect, params string[] slots)
    {
        Gun gun = Weapon<Gun>(name, player);
        gun.weaponName = name;
        gun.gunType = type;
        gun.bulletSpeed = speed;
        gun.bulletDamage = damage;
        gun.fireRate = fireRate;
        gun.fireSpread = spread;
        gun.gunBullet = bullet;
        gun.bulletHitEffect = hitEffect;
        foreach (string slot in slots)
            Set(gun, slot, Make(slot, gun.transform, 0.2f).transform);
        return gun;
    }

    static void Attach(string name, AttachmentType type, int speed, int damage, float fireRate, int spread) =>
        Resources.Add("Attachments/" + name, new Attachment
        {
            name = name, type = type, sprite = Blank(name),
            bulletSpeedAddition = speed, bulletDamageAddition = damage, fireRateAddition = fireRate, fireSpreadAddition = spread
        });
}
