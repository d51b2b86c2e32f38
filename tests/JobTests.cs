// One test a job of shared/JOBS.md, run through the host's scenes and verbs, with the rules each job
// rests on. The engine stand-in is static: tests run one at a time, each from a fresh start.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test gets a new instance of this class from xUnit, so each one has its own preferences
/// file and host, and nothing carries over between tests apart from the engine's static state.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The empty temporary file stays the same for every Launch within a test, so a second Launch
    /// sees the name and selections that the first one saved.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();
    Host host;

    /// <summary>
    /// Starting a new Host is what stands for closing and reopening the game. The test reads
    /// anything it needs after this through the singletons and scene lookups.
    /// </summary>
    void Launch() => host = new Host(prefs);

    /// <summary>
    /// The choices run in the menu before the room exists, so saved selections are already in place
    /// when "start" loads the game scene. With no choices, the player starts with the defaults.
    /// </summary>
    void Play(params string[] choices)
    {
        Launch();
        foreach (string verb in choices.Concat(new[] { "create A", "start" }))
            host.Do(verb);
    }

    /// <summary>
    /// Gives the names of the menus that are open, in the order MenuManager keeps them. A result
    /// with exactly one name shows that opening a menu closed the others.
    /// </summary>
    static string[] OpenMenus => MenuManager.Instance.menus.Where(m => m.open).Select(m => m.menuName).ToArray();
    /// <summary>
    /// Reads the TMP_Text on each list item of type T, so a test can compare what the list displays
    /// as plain strings.
    /// </summary>
    static string[] Shown<T>() where T : MonoBehaviour => Object.FindObjectsOfType<T>().Select(i => i.GetComponent<TMP_Text>().text).ToArray();
    /// <summary>
    /// Single throws unless exactly one player in the scene is not owned locally, so this also
    /// checks that only one other player is present.
    /// </summary>
    static PlayerController Other => Object.FindObjectsOfType<PlayerController>().Single(p => !p.pv.IsMine);
    /// <summary>
    /// The slot must hold exactly one child. Returns that child's sprite name, which tells which
    /// attachment was mounted.
    /// </summary>
    static string Attached(Transform slot) => slot.Cast<Transform>().Single().GetComponent<SpriteRenderer>().sprite.name;

    [Fact]
    public void Connect_goes_through_master_and_lobby_to_the_title_menu()
    {
        Launch();
        Assert.Equal(new[] { "Title" }, OpenMenus);
        Assert.Equal("Connexion au lobby...", Launcher.Instance.loadingText.text);
    }

    [Fact]
    public void Player_name_is_drawn_once_then_kept_and_typed()
    {
        Launch();
        string first = PhotonNetwork.NickName;
        Assert.Matches(@"^Player \d{4}$", first);
        Launch();
        Assert.Equal(first, PhotonNetwork.NickName);
        host.Do("name Zoé");
        Launch();
        Assert.Equal("Zoé", PhotonNetwork.NickName);
        Assert.Equal("Zoé", Object.FindObjectOfType<PlayerNameManager>().usernameInput.text);
    }

    [Fact]
    public void Create_room_opens_it_and_refuses_an_empty_or_taken_name()
    {
        Launch();
        // A room name that is only a space should be refused, so the Title menu stays open.
        host.Do("create ");
        Assert.Equal(new[] { "Title" }, OpenMenus);
        host.Do("create Arène");
        Assert.Equal(new[] { "Room" }, OpenMenus);
        Assert.Equal("Création de la partie...", Launcher.Instance.loadingText.text);
        Assert.Equal("Arène", Launcher.Instance.roomNameText.text);
        Assert.Equal(new[] { PhotonNetwork.NickName }, Shown<PlayerListItem>());
        Assert.True(Launcher.Instance.startGameButton.activeSelf);
        // Bob opens a room named Prise, and after leaving Arène, creating Prise should fail and
        // show the Error menu with the server's message.
        host.Do("other-room Prise Bob");
        host.Do("leave");
        host.Do("create Prise");
        Assert.Equal(new[] { "Error" }, OpenMenus);
        Assert.StartsWith("Création de la partie échouée :\nA room named Prise", Launcher.Instance.errorText.text);
    }

    [Fact]
    public void Room_list_follows_the_lobby_and_an_item_joins_its_room()
    {
        Launch();
        host.Do("other-room A Bob");
        host.Do("other-room B Carl");
        host.Do("open Find");
        Assert.Equal(new[] { "A", "B" }, Shown<RoomListItem>());
        // When Carl leaves, room B is empty, so the lobby drops it and the list goes from two
        // items to one.
        host.Do("other-leave Carl");
        Assert.Equal(new[] { "A" }, Shown<RoomListItem>());
        host.Do("join 1");
        Assert.Equal("Connexion à la partie...", Launcher.Instance.loadingText.text);
        Assert.Equal(new[] { "Room" }, OpenMenus);
        Assert.Equal(new[] { "Bob", PhotonNetwork.NickName }, Shown<PlayerListItem>());
        // The player joined Bob's room, so Bob is master and the start button stays hidden.
        Assert.Equal("the start button is hidden\n", host.Do("start"));
        host.Do("other-leave Bob");
        host.Do("leave");
        host.Do("open Find");
        Assert.Empty(Shown<RoomListItem>());
    }

    [Fact]
    public void Players_entering_and_leaving_update_the_list_and_the_master()
    {
        Launch();
        host.Do("other-room A Bob");
        host.Do("open Find");
        host.Do("join 1");
        host.Do("other-join Dan");
        Assert.Equal(new[] { "Bob", PhotonNetwork.NickName, "Dan" }, Shown<PlayerListItem>());
        // Bob was master. When he leaves, the local player becomes master and the start button
        // appears.
        host.Do("other-leave Bob");
        Assert.Equal(new[] { PhotonNetwork.NickName, "Dan" }, Shown<PlayerListItem>());
        Assert.True(Launcher.Instance.startGameButton.activeSelf);
    }

    [Fact]
    public void Leaving_a_room_goes_back_to_the_title_menu()
    {
        Launch();
        host.Do("create A");
        // Calling LeaveRoom directly shows the Loading menu first. The title only comes back once
        // the host has run some frames.
        Launcher.Instance.LeaveRoom();
        Assert.Equal("Déconnexion à la partie...", Launcher.Instance.loadingText.text);
        Assert.Equal(new[] { "Loading" }, OpenMenus);
        host.Frames(5);
        Assert.Equal(new[] { "Title" }, OpenMenus);
        // Leaving must remove the old player items, or the next room would list stale names. The
        // single entry in room B confirms this.
        Assert.Empty(Object.FindObjectsOfType<PlayerListItem>());
        host.Do("create B");
        Assert.Single(Shown<PlayerListItem>());
    }

    [Fact]
    public void Menus_open_one_at_a_time_by_name_or_button_and_close()
    {
        Launch();
        Assert.Equal(7, MenuManager.Instance.menus.Length);
        host.Do("open Customize");
        Assert.Equal(new[] { "Customize" }, OpenMenus);
        MenuManager.Instance.OpenMenu("Find");
        Assert.Equal(new[] { "Find" }, OpenMenus);
        // GameObject.Find only finds active objects, so a null here shows the closed menu's object
        // was deactivated.
        Assert.Null(GameObject.Find("CustomizeMenu"));
        host.Do("close Find");
        Assert.Empty(OpenMenus);
        Assert.Null(GameObject.Find("FindMenu"));
    }

    [Fact]
    public void Customization_wraps_clamps_hides_slots_eases_bars_and_is_restored()
    {
        Launch();
        WeaponCustomization c = Host.Customization;
        // Going back from the first weapon should wrap around to the last one, RPG.
        host.Do("prev 0");
        Assert.Equal("RPG", c.weaponName.text);
        host.Do("next 0");
        // Starting from the first entries, one step back on slot 3 should give sight 2 and one
        // step forward on slot 4 should give silencer 1.
        host.Do("prev 3");
        host.Do("next 4");
        Assert.Equal(("Rifle", 2, 1), (c.weaponName.text, c.actualSight, c.actualSilencer));
        Assert.Equal("Scope", c.sightImage.sprite.name);
        Assert.Equal((100, 15, 0), (c.GetBulletSpeed(), c.GetBulletDamage(), c.GetFireSpread()));
        Assert.Equal(0.3f, c.GetFireRate(), 3);
        // After 60 frames the sliders should have finished easing toward the stats of the selected
        // weapon.
        host.Do("wait 60");
        Assert.Equal(100, c.bulletSpeedSlider.value, 2);
        Assert.Equal(9.7f, c.fireRateSlider.value, 2);
        Assert.Equal(90, c.fireSpreadSlider.value, 2);
        Image fill = c.bulletDamageSlider.fillRect.GetComponent<Image>();
        // The fill colour should be the gradient sampled at damage divided by 100.
        Assert.Equal(c.colorGradient.Evaluate(c.bulletDamageSlider.value / 100), fill.color);

        // Relaunching should restore the saved selections from the preferences file.
        Launch();
        c = Host.Customization;
        Assert.Equal(("Rifle", 2, 1), (c.weaponName.text, c.actualSight, c.actualSilencer));
        host.Do("next 0");
        // After moving to the next weapon, only the handle slot should stay visible, and the sight
        // and silencer reset to 0.
        Assert.Equal(new[] { false, true, false, false }, new[] { c.crossImage, c.handleImage, c.sightImage, c.silencerImage }.Select(i => i.transform.parent.gameObject.activeSelf));
        Assert.Equal((0, 0), (c.actualSight, c.actualSilencer));
        host.Do("wait 60");
        Assert.Equal(0, c.fireRateSlider.value, 2);
    }

    [Fact]
    public void Start_spawns_the_own_player_with_the_saved_selections()
    {
        // One step forward on slot 3 selects the RedDot sight, which the spawned rifle should
        // carry, while its cross slot stays empty.
        Play("next 3");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        PlayerController me = Host.Mine;
        Assert.Equal(new[] { true, false, false }, me.weaponList.Select(w => w.gameObject.activeSelf));
        Assert.Equal("Rifle", GameObject.Find("WeaponShow").GetComponent<Image>().sprite.name);
        Gun rifle = (Gun)me.weaponList[0];
        Assert.Equal("RedDot", Attached(rifle.sight));
        Assert.Empty(rifle.cross.Cast<Transform>());
        Assert.False(Host.Customization.enabled);
        Assert.Equal(100, me.GetComponentInChildren<Slider>().value);
    }

    [Fact]
    public void Own_player_moves_jumps_from_the_ground_only_and_climbs_a_step()
    {
        Play();
        host.Do("other-spawn Bob -5 0");
        PlayerController me = Host.Mine;
        host.Do("jump");
        float rising = me.rb.velocity.y;
        Assert.True(rising > 0 && !me.isGrounded);
        // A second jump in mid-air must not add speed, so the upward velocity can only have fallen
        // since the first jump.
        host.Do("jump");
        Assert.True(me.rb.velocity.y < rising);
        host.Do("wait 100");
        Assert.True(me.isGrounded);
        host.Do("move 1");
        // One frame of input should leave the player accelerating but below full speed.
        Assert.InRange(me.rb.velocity.x, 0.1f, 4.9f);
        host.Do("wait 80");
        Assert.True(me.transform.position.x > 4.5f);
        // Bob stands still because input only moves the local player.
        Assert.Equal(-5, Other.transform.position.x);
    }

    [Fact]
    public void Weapon_turns_to_the_mouse_and_the_laser_stops_at_the_first_hit()
    {
        Play();
        Transform rifle = Host.Mine.weaponList[0].transform;
        LineRenderer laser = Object.FindObjectOfType<LineRenderer>();
        host.Do("aim 20 0.3");
        // The wall stops the laser at x 9.5, short of the aim point at x 20.
        Assert.Equal(9.5f, laser.GetPosition(1).x, 3);
        Assert.Equal(1, rifle.localScale.y);
        host.Do("aim 0.3 10");
        // Nothing is hit straight up, so the laser ends far away at y 1000.3.
        Assert.Equal(1000.3f, laser.GetPosition(1).y, 1);
        host.Do("aim -10 0.3");
        Assert.Equal(-1, rifle.localScale.y);
        // Aiming left turns the weapon 180 degrees around z. That rotation's quaternion has z = 1
        // (sin 90°), and the scale flip keeps the sprite upright.
        Assert.Equal(1, rifle.rotation.z, 3);
    }

    [Fact]
    public void Gun_bullets_carry_the_customized_stats_and_hit_players_and_walls()
    {
        // Two steps on slot 3 give bullets that move at speed 100 and deal 20 damage.
        Play("next 3", "next 3");
        host.Do("other-spawn Bob 6 0");
        host.Do("aim 20 0.3");
        Assert.Contains("GunShoot", host.Do("fire"));
        BulletInfo bullet = Object.FindObjectOfType<BulletInfo>();
        Assert.Equal((100, 20), (bullet.bulletSpeed, bullet.bulletDamage));
        Assert.Contains("sounds: Hit", host.Do("wait 10"));
        // Bob's health drops from 100 to 80 after one 20-damage bullet.
        Assert.Equal(80, Other.health);
        Assert.Equal(Color.red, Object.FindObjectOfType<ParticleSystem>().main.startColor);
        host.Do("aim 20 5");
        // Holding fire for 20 frames should give exactly two shots, because the fire rate spaces
        // them out.
        Assert.Equal(2, Regex.Matches(host.Do("fire 20"), "GunShoot").Count);
        Assert.Contains("WallHit", host.Do("wait 10"));
    }

    [Fact]
    public void Rpg_fires_one_missile_a_click_that_speeds_up_and_explodes()
    {
        Play("prev 0");
        host.Do("other-spawn Bob 8 0");
        host.Do("aim 20 0.3");
        // Holding fire for 10 frames still launches only one missile.
        Assert.Contains("RPGShoot", host.Do("fire 10"));
        MissileInfo missile = Object.FindObjectsOfType<MissileInfo>().Single();
        float x = missile.transform.position.x;
        host.Do("wait 5");
        Assert.Equal(x + 0.5f, missile.transform.position.x, 3);
        host.Do("wait 5");
        // The first 5 frames cover 0.5 and the next 5 cover between 1.6 and 2.0, which shows the
        // missile speeding up.
        Assert.InRange(missile.transform.position.x - x, 2.1f, 2.5f);
        Assert.Contains("sounds: Explosion", host.Do("wait 10"));
        // Bob's health drops from 100 to 40, so the explosion dealt 60 damage.
        Assert.Equal(40, Other.health);
        Assert.Equal("Explosion(Clone)", Object.FindObjectOfType<ParticleSystem>().name);
        // Firing right after a shot should do nothing, and after 20 more frames the RPG should
        // fire again.
        Assert.DoesNotContain("RPGShoot", host.Do("fire"));
        host.Do("wait 20");
        Assert.Contains("RPGShoot", host.Do("fire"));
    }

    [Fact]
    public void Damage_and_heal_move_the_bar_and_death_respawns_with_the_same_selections()
    {
        Play("next 0", "next 2");
        PlayerController me = Host.Mine;
        host.Do("hit 30");
        Assert.Equal((70f, 70f), (me.health, me.GetComponentInChildren<Slider>().value));
        host.Do("heal 50");
        // Healing 50 from 70 would reach 120, but it is capped at 100, both in health and on the
        // bar.
        Assert.Equal((100f, 100f), (me.health, me.GetComponentInChildren<Slider>().value));
        host.Do("move 1");
        host.Do("move 0");
        Vector2 where = me.transform.position;
        host.Do("hit 100");
        // The old player should now test false, which is how a destroyed object behaves.
        Assert.False(me);
        PlayerController again = Host.Mine;
        Assert.Equal(100, again.health);
        Assert.True(again.weaponList[1].gameObject.activeSelf);
        Assert.Equal("Grip", Attached(((Gun)again.weaponList[1]).handle));
        ParticleSystem die = Object.FindObjectOfType<ParticleSystem>();
        // The death effect should appear where the old player stood.
        Assert.Equal(("DieEffect(Clone)", where), (die.name, (Vector2)die.transform.position));
    }

    [Fact]
    public void A_named_sound_plays_from_a_source_set_from_its_settings()
    {
        Play();
        AudioManager.Instance.Play("WallHit");
        Assert.Equal(new[] { "WallHit" }, AudioSource.played);
        Sound sound = AudioManager.Instance.sounds.Single(s => s.name == "WallHit");
        Assert.Equal((sound.clip, 0.8f, false), (sound.source.clip, sound.source.volume, sound.source.playOnAwake));
    }

    [Fact]
    public void A_weaker_shake_waits_for_a_stronger_one_then_the_camera_returns()
    {
        Play();
        Transform cam = Camera.main.transform;
        ShakeManager.Instance.Shake(0.1f, 0.05f);
        host.Frames(1);
        ShakeManager.Instance.Shake(0.2f, 0.5f);
        // The weaker shake should wait until the stronger one has ended before it moves the camera
        // within ±0.05.
        host.Frames(12);
        Assert.NotEqual(new Vector3(0, 0, -10), cam.localPosition);
        Assert.True(Mathf.Abs(cam.localPosition.x) <= 0.05f && Mathf.Abs(cam.localPosition.y) <= 0.05f);
        host.Frames(5);
        // Once the shake ends, the camera should be back at its resting local position (0, 0,
        // -10).
        Assert.Equal(new Vector3(0, 0, -10), cam.localPosition);
    }

    [Fact]
    public void Each_player_label_shows_its_owner_nickname()
    {
        Play("name Alice", "next 0");
        host.Do("other-spawn Bob 5 0");
        Assert.Equal(new[] { "Alice", "Bob" }, Object.FindObjectsOfType<UsernameDisplay>().Select(u => u.text.text));
        Assert.Equal("Sword", GameObject.Find("WeaponShow").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void A_bullet_is_gone_after_its_delay()
    {
        Play();
        host.Do("aim 0.3 100");
        host.Do("fire");
        // A bullet fired upward hits nothing, so only its delay can remove it: it is still there
        // after 140 frames and gone by 155.
        host.Do("wait 140");
        Assert.Single(Object.FindObjectsOfType<BulletInfo>());
        host.Do("wait 15");
        Assert.Empty(Object.FindObjectsOfType<BulletInfo>());
    }

    [Fact]
    public void Dropdown_sample_shows_both_values_or_asks_for_a_selection()
    {
        Launch();
        TextMeshProUGUI text = Object.FindObjectOfType<TextMeshProUGUI>();
        // Passing -1 means nothing is selected, so an error message should replace the values.
        host.Do("dropdown 2 -1");
        Assert.Equal("Error: Please make a selection", text.text);
        host.Do("dropdown 1 3");
        Assert.Equal("Selected values:\n1 - 3", text.text);
    }
}
