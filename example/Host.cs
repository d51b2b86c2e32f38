// Does Unity's part for the game: loads scene 0, runs frames at a fixed step, passes each typed action
// on as Unity's UI and input would, and tells what the screen shows.
using System;
using System.Linq;
using System.Text;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Host
{
    /// <summary>
    /// Seconds per simulated frame, so the five frames run after most actions come to 0.1 s and
    /// 'wait 50' to one second.
    /// </summary>
    const float FrameTime = 0.02f;
    /// <summary>
    /// The verbs refused in the game scene; the next list holds those refused in the menu. A verb
    /// in neither list, such as wait, other-room, other-join or other-leave, works in both scenes.
    /// </summary>
    static readonly string[] menuVerbs = { "name", "create", "join", "leave", "start", "open", "close", "prev", "next", "dropdown" };
    static readonly string[] gameVerbs = { "move", "jump", "aim", "fire", "hit", "heal", "other-spawn" };

    /// <summary>
    /// Register must run before LoadScene(0), because it fills Resources and the scene builders
    /// that the load calls. The five frames let start-up work and callbacks queued for a later
    /// frame happen before the first Screen.
    /// </summary>
    public Host(string prefsFile)
    {
        Engine.Reset(prefsFile);
        Scenes.Register();
        SceneManager.LoadScene(0);
        Frames(5);
    }

    public static WeaponCustomization Customization => RoomManager.Instance.GetComponent<WeaponCustomization>();
    /// <summary>
    /// The first player whose PhotonView the local client owns. With none spawned, First throws
    /// InvalidOperationException, which Program reports as "can't do that".
    /// </summary>
    public static PlayerController Mine => UnityEngine.Object.FindObjectsOfType<PlayerController>().First(p => p.pv.IsMine);

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Tick(FrameTime);
    }

    void Hold(KeyCode key, int frames)
    {
        Input.held.Add(key);
        Frames(frames);
        Input.held.Remove(key);
    }

    // Runs one typed line, then a few frames, and returns the screen.
    public string Do(string line)
    {
        // Runs of spaces collapse: "create  my   room" gives the verb create and the argument "my
        // room".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault() ?? "", arg = string.Join(" ", words.Skip(1));
        // Reads word i with the invariant culture, so decimals always take a dot. A missing word
        // throws IndexOutOfRangeException and bad text throws FormatException; Program catches
        // both.
        float Number(int i) => float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
        bool inMenu = SceneManager.GetActiveScene().buildIndex == 0;
        if (inMenu ? gameVerbs.Contains(verb) : menuVerbs.Contains(verb))
            return $"'{verb}' is not for this scene\n";
        Launcher launcher = Launcher.Instance;
        switch (verb)
        {
            case "name":
                PlayerNameManager names = UnityEngine.Object.FindObjectOfType<PlayerNameManager>();
                names.usernameInput.text = arg;
                names.OnUsernameInputValueChanged();
                break;
            case "create":
                launcher.roomNameInputField.text = arg;
                launcher.CreateRoom();
                break;
            case "join":
                // Room numbers start at 1: "join 2" clicks the second child of the room list. A
                // number past the end makes ElementAt throw ArgumentOutOfRangeException.
                launcher.roomListContent.Cast<Transform>().ElementAt((int)Number(1) - 1).GetComponent<RoomListItem>().OnClick();
                break;
            case "leave":
                launcher.LeaveRoom();
                break;
            case "start":
                if (!launcher.startGameButton.activeInHierarchy)
                    return "the start button is hidden\n";
                launcher.StartGame();
                break;
            case "open":
                MenuManager.Instance.OpenMenu(MenuManager.Instance.menus.First(m => m.menuName == arg));
                break;
            case "close":
                MenuManager.Instance.CloseMenu(MenuManager.Instance.menus.First(m => m.menuName == arg));
                break;
            case "prev":
                Customization.OnLeftArrowPressed((int)Number(1));
                break;
            case "next":
                Customization.OnRightArrowPressed((int)Number(1));
                break;
            case "dropdown":
                DropdownSample sample = UnityEngine.Object.FindObjectOfType<DropdownSample>();
                // The sample's dropdown children, in child order. Scenes adds the one without a
                // placeholder first, so the first number sets it and the second number sets the
                // one with a placeholder.
                var dropdowns = sample.transform.Cast<Transform>().Select(t => t.GetComponent<TMPro.TMP_Dropdown>()).Where(d => d != null).ToArray();
                dropdowns[0].value = (int)Number(1);
                dropdowns[1].value = (int)Number(2);
                sample.OnButtonClick();
                break;
            case "move":
                // The axis value stays set, so the player keeps moving until "move 0".
                Input.horizontal = Number(1);
                break;
            case "jump":
                Hold(KeyCode.Space, 1);
                break;
            case "aim":
                Input.mousePosition = new Vector3(Number(1), Number(2));
                break;
            case "fire":
                // Holds the button for the given count of frames, or one frame when no count is
                // given. It then returns at once, without the five extra frames.
                Hold(KeyCode.Mouse0, words.Length > 1 ? (int)Number(1) : 1);
                return Screen();
            case "wait":
                Frames((int)Number(1));
                return Screen();
            case "hit":
                Mine.Damage(Number(1));
                break;
            case "heal":
                Mine.Heal(Number(1));
                break;
            case "other-room":
                // Takes a room name and then a nickname, each a single word. The named player
                // becomes master of the new room.
                if (!PhotonServer.OpenRoom(words[1], words[2]))
                    return "that room exists already\n";
                break;
            case "other-join":
                if (!PhotonServer.JoinRoom(arg))
                    return "no room to join\n";
                break;
            case "other-leave":
                if (!PhotonServer.LeaveRoom(arg))
                    return "not in a room\n";
                break;
            case "other-spawn":
                // Spawns a PlayerManager at the origin, owned by the named player. Then a
                // PlayerController is spawned at x, y; its instantiation data starts with that
                // manager's ViewID, followed by five zeros.
                GameObject manager = PhotonServer.Spawn(words[1], "PlayerManager", Vector3.zero, null);
                PhotonServer.Spawn(words[1], "PlayerController", new Vector3(Number(2), Number(3)),
                    new object[] { manager.GetComponent<PhotonView>().ViewID, 0, 0, 0, 0, 0 });
                break;
            default:
                return $"unknown verb '{verb}'\n";
        }
        // Lets queued network callbacks and scene loads take effect before the screen is read.
        Frames(5);
        return Screen();
    }

    /// <summary>
    /// In the menu scene, describes the UI. In the game scene, describes each player, bullet and
    /// missile, the camera, the laser and the effects.
    /// </summary>
    public string Screen()
    {
        var s = new StringBuilder();
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Launcher l = Launcher.Instance;
            WeaponCustomization c = Customization;
            string Texts(Transform content) => string.Join(", ", content.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<TMPro.TMP_Text>().text));
            // For example, label speed, value 80 and a slider at 0.8 print "speed 80 (bar 0.8)";
            // the bar keeps at most two decimals.
            string Stat(string label, float value, UnityEngine.UI.Slider slider) => $"{label} {value} (bar {slider.value:0.##})";
            s.AppendLine("menu: " + string.Join(", ", MenuManager.Instance.menus.Where(m => m.open).Select(m => m.menuName)));
            s.AppendLine($"loading: \"{l.loadingText.text}\"  error: \"{l.errorText.text.Replace("\n", " ")}\"  room: \"{l.roomNameText.text}\"");
            s.AppendLine($"rooms: [{Texts(l.roomListContent)}]  players: [{Texts(l.playerListContent)}]  start button: {(l.startGameButton.activeInHierarchy ? "shown" : "hidden")}");
            s.AppendLine($"name: {UnityEngine.Object.FindObjectOfType<PlayerNameManager>().usernameInput.text}");
            // A slot is listed only while the image's parent slot object is active, and it is
            // listed by the name of its sprite.
            s.AppendLine($"weapon: {c.weaponName.text}  cross {c.actualCross} handle {c.actualHandle} sight {c.actualSight} silencer {c.actualSilencer}  slots shown: "
                + string.Join(" ", new[] { c.crossImage, c.handleImage, c.sightImage, c.silencerImage }.Where(i => i.transform.parent.gameObject.activeSelf).Select(i => i.sprite.name)));
            s.AppendLine(string.Join("  ", Stat("speed", c.GetBulletSpeed(), c.bulletSpeedSlider), Stat("damage", c.GetBulletDamage(), c.bulletDamageSlider),
                Stat("fire rate", c.GetFireRate(), c.fireRateSlider), Stat("spread", c.GetFireSpread(), c.fireSpreadSlider)));
            s.AppendLine($"dropdown sample: \"{UnityEngine.Object.FindObjectOfType<TMPro.TextMeshProUGUI>().text.Replace("\n", " ")}\"");
        }
        else
        {
            foreach (PlayerController p in UnityEngine.Object.FindObjectsOfType<PlayerController>())
            {
                Item weapon = p.weaponList.First(w => w.gameObject.activeSelf);
                Quaternion q = weapon.transform.rotation;
                // Attachments are the weapon's grandchildren: each slot child holds the attached
                // objects, which are listed as name:sprite.
                var attachments = weapon.transform.Cast<Transform>().SelectMany(slot => slot.Cast<Transform>()).Select(a => a.name + ":" + a.GetComponent<SpriteRenderer>().sprite.name);
                s.AppendLine($"player {p.GetComponentInChildren<UsernameDisplay>().text.text} ({(p.pv.IsMine ? "mine" : "other")}) at {(Vector2)p.transform.position}"
                    + $" velocity {(p.rb ? p.rb.velocity.ToString() : "-")} {(p.isGrounded ? "grounded" : "in the air")} health {p.health} (bar {p.GetComponentInChildren<UnityEngine.UI.Slider>().value})"
                    + $" weapon {weapon.name} at {Mathf.Atan2(q.z, q.w) * 2 * Mathf.Rad2Deg:0.#}° [{string.Join(", ", attachments)}]");
            }
            foreach (BulletInfo b in UnityEngine.Object.FindObjectsOfType<BulletInfo>())
                s.AppendLine($"bullet at {(Vector2)b.transform.position}");
            foreach (MissileInfo m in UnityEngine.Object.FindObjectsOfType<MissileInfo>())
                s.AppendLine($"missile at {(Vector2)m.transform.position}");
            LineRenderer laser = UnityEngine.Object.FindObjectOfType<LineRenderer>();
            s.AppendLine($"camera at {(Vector2)Camera.main.transform.position}  laser to {(laser.positionCount > 1 ? ((Vector2)laser.GetPosition(1)).ToString() : "-")}");
            s.AppendLine("effects: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Select(e => $"{e.name} at {(Vector2)e.transform.position}")));
        }
        // Each sound is reported once: the list is emptied on every Screen call, even after an
        // empty one.
        if (AudioSource.played.Count > 0)
            s.AppendLine("sounds: " + string.Join(", ", AudioSource.played));
        AudioSource.played.Clear();
        return s.ToString();
    }
}
