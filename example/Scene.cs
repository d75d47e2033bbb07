/*
 * Builds the whole scene in one call: Build creates each object with Make, adds the components the
 * game's scripts need and sets their public fields to the objects and prefabs they use. Templates
 * that scripts clone with Instantiate are marked through Engine.Prefab, so they never run or
 * collide. Objects made through Shown are also recorded in the shown list that Program.Report
 * prints. Build is the builder handed to Engine.Load and runs again on every scene reload,
 * building fresh objects each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The game's scene as the engine would load it: every script on its object, with the fields their lines
// use set. Art is blank: objects have sizes and no images.
public static class Scene
{
    // Panels and characters the example reports while they are shown.
    public static List<GameObject> shown = new List<GameObject>();

    /// <summary>
    /// The parent is set before localPosition, so x and y are offsets from the parent; an inactive
    /// object only has its flag cleared, which wakes nothing.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y);
        if (!active)
            g.SetActive(false);
        return g;
    }

    static GameObject Shown(string name, Transform parent, bool active)
    {
        // Registered in shown whether active or not; Report prints only those active at the time.
        GameObject g = Make(name, parent, 0, 0, active);
        shown.Add(g);
        return g;
    }

    static GameObject Box(GameObject g, float width, float height, string tag = "Untagged", bool trigger = true)
    {
        // A trigger box only produces trigger messages; a solid box without a Rigidbody2D acts as
        // a floor that falling bodies rest on.
        var c = g.AddComponent<Collider2D>();
        c.size = new Vector2(width, height);
        c.isTrigger = trigger;
        g.tag = tag;
        return g;
    }

    static Text Label(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    static AudioClip[] Clips(int count)
    {
        // Each clip is a separate empty object; count sets the array length the script sees.
        return Enumerable.Range(0, count).Select(i => new AudioClip()).ToArray();
    }

    // A prefab drops when it lands; bodies rest on the solid ground.
    static GameObject Drop(string name, string tag)
    {
        // The coin and the token prefabs are made here, and their clones fall until they land on
        // an active ground.
        GameObject g = Engine.Prefab(Box(Make(name), 0.5f, 0.5f, tag, false));
        g.AddComponent<Rigidbody2D>();
        return g;
    }

    public static void Build()
    {
        // Build runs again on each reload, so the list is emptied first or it would keep the old,
        // removed objects.
        shown.Clear();
        var gm = Make("GameManager").AddComponent<GameManager>();
        gm.scoreText = Label("Score", gm.transform);
        gm.coinsText = Label("Coins", gm.transform);
        gm.coinPrefab = Drop("Coin", "Coin");
        // A 3 by 3 trigger that GameManager.Refresh places at the cannon and removes after half a
        // second.
        gm.blastPrefab = Engine.Prefab(Box(Make("refresh_blast"), 3, 3));

        // The cannon starts at y -2.4 with a 1 by 1 trigger box tagged Player.
        GameObject playerObject = Box(Make("Player", null, 0, -2.4f), 1, 1, "Player");
        playerObject.AddComponent<AudioSource>();
        playerObject.AddComponent<Animator>();
        playerObject.AddComponent<PlayerAnimation>();
        var player = gm.player = playerObject.AddComponent<Player>();
        player.clip = Clips(3);
        player.bullplace = Make("BulletPlace", playerObject.transform, 0, 0.6f);
        GameObject shade = Make("Shade", playerObject.transform, 0, 0.8f);
        shade.AddComponent<SpriteRenderer>();
        shade.AddComponent<Shade>();
        // Eleven slots, one per character, filled in the loop below alongside home.players and
        // home.selectBorderImage, so index i means the same character in all three arrays.
        player.bulletPrefab = new GameObject[11];

        GameObject start = gm.startPanel = Shown("StartPanel", null, true);
        start.AddComponent<AudioSource>();
        var home = start.AddComponent<HomeUI>();
        home.startAnim = start.AddComponent<Animator>();
        home.player = playerObject.transform;
        home.clip = new AudioClip();
        home.settingPanel = Shown("SettingPanel", start.transform, false);
        home.vibrationImage = Make("Vibration", home.settingPanel.transform).AddComponent<Image>();
        // The vibration image and volume slider sit under the inactive setting panel, so Report
        // shows them only once that panel is shown.
        home.volSlider = Make("Volume", home.settingPanel.transform).AddComponent<Slider>();
        home.selectTexts = Label("Select", start.transform);
        home.coinText = Label("HomeCoins", start.transform);
        home.players = new GameObject[11];
        home.selectBorderImage = new Image[11];
        for (int i = 0; i < 11; i++)
        {
            // Characters hang under the player object and start hidden, so any shown one moves
            // with the cannon.
            home.players[i] = Shown("Character" + (i + 1), playerObject.transform, false);
            home.selectBorderImage[i] = Make("Border" + (i + 1), start.transform).AddComponent<Image>();
            player.bulletPrefab[i] = Engine.Prefab(Box(Make("Bullet" + (i + 1)), 0.2f, 0.4f, "Bullet"));
            player.bulletPrefab[i].AddComponent<BulletScript>();
        }
        home.bgs = new GameObject[3];
        home.grounds = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            home.bgs[i] = Make("Background" + (i + 1), null, 0, 0, false);
            // Grounds sit at y -3.5, 20 wide and 1 high, solid and tagged Land, all inactive until
            // one is shown; a 0.5 box rests on an active one with its centre at -3.5 + (1 + 0.5) /
            // 2 = -2.75.
            home.grounds[i] = Box(Make("Ground" + (i + 1), null, 0, -3.5f, false), 20, 1, "Land", false);
            home.grounds[i].AddComponent<Animator>();
        }

        // A child of the start panel, so it disappears when StartGame deactivates that panel.
        GameObject upgradePanel = Shown("UpgradePanel", start.transform, true);
        upgradePanel.AddComponent<AudioSource>();
        var upgrades = upgradePanel.AddComponent<Upgrades>();
        upgrades.clip = Clips(3);
        upgrades.upgradeNameText = Label("UpgradeName", upgradePanel.transform);
        upgrades.coinText = Label("Price", upgradePanel.transform);
        upgrades.totalCoin = Label("TotalCoin", upgradePanel.transform);
        upgrades.upgradePercent = Label("Percent", upgradePanel.transform);
        upgrades.offlineEarnPanel = Shown("OfflineEarnPanel", start.transform, false);
        upgrades.offlineEarnedText = Label("OfflineEarned", upgrades.offlineEarnPanel.transform);

        GameObject uiPanel = Make("UIPanel");
        uiPanel.AddComponent<Animator>();
        var ui = uiPanel.AddComponent<UIScript>();
        ui.Damage = Shown("Damage", uiPanel.transform, true);
        ui.Speed = Shown("Speed", uiPanel.transform, false);
        ui.Coin = Shown("Coin", uiPanel.transform, false);
        ui.GameReject = Shown("GameReject", uiPanel.transform, false);
        // Damage, Result and Level start active; Speed, Coin and GameReject start hidden.
        ui._Result = Shown("Result", uiPanel.transform, true);
        ui.Level = Shown("Level", uiPanel.transform, true);
        Make("GoogleAds").AddComponent<GoogleAds>();

        gm.refreshPanel = Shown("RefreshPanel", null, false);
        // The wheel stands apart from the play field; its eight segments turn with the disc under the pointer.
        GameObject lottery = gm.lotteryPanel = Shown("LotteryPanel", null, false);
        // At x 100 the wheel's colliders cannot overlap anything in the play field.
        lottery.transform.position = new Vector3(100, 0);
        GameObject disc = Make("Disc", lottery.transform);
        for (int k = 0; k < 8; k++)
            Box(Make((k + 1).ToString(), disc.transform, -2 * (float)Math.Sin(k * Math.PI / 4), 2 * (float)Math.Cos(k * Math.PI / 4)), 1.4f, 1.4f);
        GameObject pointer = Box(Make("Pointer", lottery.transform, 0, 2), 0.2f, 0.2f);
        pointer.AddComponent<AudioSource>();
        var wheel = pointer.AddComponent<FortuneWheel>();
        wheel.speed = 15;
        wheel.target = disc.transform;
        wheel.clip = Clips(4);
        wheel.stopButton = Make("Stop", lottery.transform).AddComponent<Button>();
        wheel.wonText = Label("Won", lottery.transform);

        // The walls at x -3.2 and 3.2 are 0.4 wide and 20 high triggers, tagged so scripts can
        // tell them apart.
        Box(Make("LeftWall", null, -3.2f, 0), 0.4f, 20, "LeftWall");
        Box(Make("RightWall", null, 3.2f, 0), 0.4f, 20, "RightWall");
        // One particles prefab and one dust prefab serve all three enemy kinds.
        GameObject particles = Engine.Prefab(Make("Particles"));
        GameObject dust = Engine.Prefab(Make("Dust"));
        string[] enemyNames = { "Enemy", "Bigenemy", "BBigenemy" };
        gm.enemyPrefabs = new GameObject[3];
        for (int k = 0; k < 3; k++)
        {
            // Sizes are 1, 1.4 and 1.8, and the prefabs sit at x -2, 0 and 2 at height 2.
            float size = 1 + 0.4f * k;
            // These boxes keep the trigger default, so the engine never rests them on a ground.
            GameObject e = gm.enemyPrefabs[k] = Engine.Prefab(Box(Make(enemyNames[k], null, 2 * k - 2, 2), size, size));
            e.AddComponent<Rigidbody2D>();
            e.AddComponent<SpriteRenderer>();
            e.AddComponent<AudioSource>();
            var enemy = e.AddComponent<Enemy>();
            enemy.anim = e.AddComponent<Animator>();
            enemy.clip = Clips(2);
            enemy.particles = particles;
            enemy.dustParticle = dust;
            // DustPos marks the bottom edge of each enemy, half its size below the centre.
            enemy.dustPos = Make("DustPos", e.transform, 0, -size / 2).transform;
            // Named Canvas so that Report leaves its Health text out of the general list and
            // prints it on the enemy's line.
            GameObject canvas = Make("Canvas", e.transform);
            enemy.can = canvas.AddComponent<Canvas>();
            enemy.healthText = Label("Health", canvas.transform);
        }

        // The bird starts at (-4, 3), outside the walls at x -3.2.
        GameObject bird = Box(Make("LotteryBird", null, -4, 3), 0.6f, 0.6f);
        var lotteryBird = bird.AddComponent<LotteryBird>();
        lotteryBird.speed = 0.5f;
        lotteryBird.lotteryTicketPrefab = Drop("Token", "lottery");
    }
}
