/*
 * Drives the game headlessly through xUnit by feeding text commands to Program.Command and
 * stepping Engine frames, then checking Engine.Objects, PlayerPrefs, static GameManager fields and
 * captured console output. xUnit builds a new instance per test, so the constructor resets shared
 * state and restarts the program before every test. Small helpers find components or objects by
 * type or name, and Until steps frames until a condition holds. Console redirection, PlayerPrefs
 * and the statics are process-wide, which is why parallel test runs are switched off for the
 * assembly.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene and plays it with the example's commands.
public class JobTests
{
    /// <summary>
    /// Collects everything written to the console so tests can look for markers such as
    /// "[vibrate]", "[open url]" and "[ad] ...".
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // Console.SetOut is global, so two tests running at once would write into each other's
        // writer.
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        // An earning time of now means startup sees no time away, so the offline panel stays
        // closed unless a test calls ComeBackAfter.
        PlayerPrefs.SetString("earn", DateTime.Now.Ticks.ToString());
        // These statics outlive a test instance, so they must be cleared here or a score or token
        // from one test would leak into the next.
        GameManager.score = 0;
        GameManager.lotteryTickets = 0;
        Input.held = false;
        Advertisement.result = ShowResult.Finished;
        // Seeding the Unity random source keeps spawns, wheel spins and prices repeatable between
        // runs.
        UnityEngine.Random.InitState(1);
        // Called last so the program starts from the prefs and statics set above.
        Program.Start();
    }

    static void Do(params string[] lines)
    {
        // Commands run in the order given; each one finishes before the next starts.
        foreach (var line in lines)
            Program.Command(line);
    }

    static T Find<T>()
    {
        // Returns the first component of type T on any engine object, or default(T) when none has
        // one.
        return Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    static GameObject Named(string name)
    {
        return Engine.Objects.FirstOrDefault(o => o.name == name);
    }

    /// <summary>
    /// Builds a fresh snapshot on each read, in engine object order; tests index it, so Enemies[0]
    /// and Enemies[1] depend on spawn order.
    /// </summary>
    static Enemy[] Enemies { get { return Engine.Objects.Select(o => o.GetComponent<Enemy>()).Where(e => e != null).ToArray(); } }

    static string Text(string name)
    {
        return Named(name).GetComponent<Text>().text;
    }

    static void Until(Func<bool> condition)
    {
        // Gives up after 1000 frames so a condition that never holds fails the assert instead of
        // hanging the test.
        for (int i = 0; i < 1000 && !condition(); i++)
            Engine.Frame();
        Assert.True(condition());
    }

    [Fact]
    public void StartGameHidesHomeFillsPoolAndSpawnsLevelEnemies()
    {
        // Level 2 spawns three enemies of health 10; the colour test shows that health is the
        // level times five.
        PlayerPrefs.SetInt("level", 2);
        PlayerPrefs.SetInt("selectedPlayer", 2);
        Do("GameManager.StartGame");
        var gm = Find<GameManager>();
        Assert.True(gm.Game);
        Assert.False(gm.startPanel.activeSelf);
        // The pool is filled at start and left inactive, so all 30 clones are present but none is
        // in flight yet.
        Assert.Equal(30, Engine.Objects.Count(o => o.name == "Bullet3(Clone)" && !o.activeSelf));
        Assert.Equal(new[] { "Enemy(Clone)", "Bigenemy(Clone)", "BBigenemy(Clone)" }, Enemies.Select(e => e.gameObject.name));
        Assert.All(Enemies, e => Assert.Equal(10, e.health));
    }

    [Fact]
    public void HeldFingerEasesCannonAndFiresPooledBullets()
    {
        Do("GameManager.StartGame");
        foreach (var e in Enemies)
            e.gameObject.SetActive(false);
        // The cannon eases toward the finger rather than jumping to it: at -3 it has only reached
        // -0.6 after this command.
        Do("touch -3");
        Transform cannon = Named("Player").transform;
        Assert.Equal(-0.6f, cannon.position.x, 3);
        // A bullet counts as fired once it has left y = 0, where pooled bullets wait.
        Func<int> fired = () => Engine.Objects.Count(o => o.name == "Bullet1(Clone)" && o.transform.position.y != 0);
        Assert.Equal(1, fired());
        Do("wait 0.1");
        Assert.True(Named("Shade").GetComponent<SpriteRenderer>().enabled);
        Assert.True(Named("Player").GetComponent<Animator>().bools["shoot"]);
        // One bullet after 0.5 s in total and two after 0.7 s puts the firing interval between
        // those two times.
        Do("wait 0.4");
        Assert.Equal(1, fired());
        Do("wait 0.2");
        Assert.Equal(2, fired());
        Do("release", "wait 0.1");
        Assert.False(Named("Shade").GetComponent<SpriteRenderer>().enabled);
        Assert.False(Named("Player").GetComponent<Animator>().bools["shoot"]);
        GameObject bullet = Engine.Objects.First(o => o.name == "Bullet1(Clone)" && o.activeSelf);
        // Near the top edge the bullet is switched off within one short step, returning it to the
        // pool rather than destroying it.
        bullet.transform.position = new Vector3(-3, 7.95f);
        Do("wait 0.02");
        Assert.False(bullet.activeSelf);
    }

    [Fact]
    public void BulletRemovesRoundedFirepowerAndScoresOnlyHealthRemoved()
    {
        // A firepower of 1.5 is rounded before use; big enemy health of 3 with a score of 2 shows
        // a single hit removed 2.
        PlayerPrefs.SetFloat("firepower", 1.5f);
        Do("GameManager.StartGame", "touch 0", "wait 0.7", "release");
        Enemy big = Enemies[1];
        Assert.Equal(3, big.health);
        Assert.Equal(2, GameManager.score);
        Assert.Equal("2", Text("Score"));
        // With only 1 health left, the next hit scores just 1, taking the score to 3 instead of 4.
        big.health = 1;
        Do("touch 0");
        Until(() => big.health == 0);
        Assert.Equal(3, GameManager.score);
        Do("wait 0.02");
        Assert.Null(Named("Bigenemy(Clone)"));
        Assert.NotNull(Named("Particles(Clone)"));
        Assert.NotNull(Named("Coin(Clone)"));
        Assert.Contains("[vibrate]", output.ToString());
    }

    [Fact]
    public void ColourFollowsHealthAgainstLevelTimesFive()
    {
        PlayerPrefs.SetInt("level", 2);
        Do("GameManager.StartGame");
        Enemy enemy = Enemies[0];
        // Each pair is an enemy health and the colour expected at level 2, where full health is
        // 10.
        foreach (var (health, colour) in new[] { (9, Color.black), (7, Color.red), (5, Color.magenta), (4, Color.green) })
        {
            enemy.health = health;
            Do("wait 0.02");
            Assert.Equal(colour, enemy.GetComponent<SpriteRenderer>().color);
        }
    }

    [Fact]
    public void EnemiesFallBounceAndTurnAtWalls()
    {
        // Moves the cannon to the right edge and releases so shots do not interfere with the
        // falling enemy.
        Do("GameManager.StartGame", "touch 3.5", "wait 0.5", "release");
        Enemy small = Enemies[0];
        Rigidbody2D body = small.GetComponent<Rigidbody2D>();
        Assert.True(body.velocity.y < 0);
        Until(() => body.velocity.y > 0);
        // After hitting the ground the enemy bounces up with a speed between 4.8 and 8 and leaves
        // a dust effect.
        Assert.InRange(body.velocity.y, 4.8f, 8);
        Assert.NotNull(Named("Dust(Clone)"));
        // The right flag flips at a wall, after which the enemy's x keeps increasing.
        Until(() => small.right);
        float x = small.transform.position.x;
        Do("wait 0.1");
        Assert.True(small.transform.position.x > x);
        Until(() => Engine.Objects.Any(o => o.name.StartsWith("Ground") && o.GetComponent<Animator>().state == "scene_move"));
    }

    [Fact]
    public void CannonPicksUpCoinsAndTokens()
    {
        // Holding at -3.5 puts the cannon under the token, whose pickup adds one lottery ticket
        // and removes both the token and its bird.
        Do("GameManager.StartGame", "touch -3.5");
        Until(() => GameManager.lotteryTickets == 1);
        Assert.Null(Named("LotteryBird"));
        Assert.Null(Named("Token(Clone)"));
        Enemies[0].health = 0;
        Until(() => Named("Coin(Clone)") != null);
        // The invariant culture keeps a dot as the decimal separator, so the command parses the
        // same on any locale.
        Do("touch " + Named("Coin(Clone)").transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Until(() => Text("Coins") == "1");
        Assert.Null(Named("Coin(Clone)"));
    }

    [Fact]
    public void HitByEnemyStopsEnemiesAndShowsRefreshThenLosesRunWithoutToken()
    {
        Do("GameManager.StartGame");
        var gm = Find<GameManager>();
        // Four run coins are set so the test can check they are saved to the "coin" pref when the
        // run ends.
        gm.coins = 4;
        Until(() => gm.refreshPanel.activeSelf);
        Vector3[] stopped = Enemies.Select(e => e.transform.position).ToArray();
        Do("wait 0.5");
        Assert.Equal(stopped, Enemies.Select(e => e.transform.position));
        // With no lottery ticket a hit never offers the wheel; the run ends about a second later
        // instead.
        Assert.False(gm.lotteryPanel.activeSelf);
        Do("wait 0.5");
        Assert.True(Find<GameManager>().startPanel.activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt("coin", 0));
    }

    // Opens the wheel as a hit with a token does; a wheel of speed 0 rests with segment k under the pointer.
    static FortuneWheel OpenWheel(int tokens, int segment = 0)
    {
        // Set before StartGame so the first enemy hit opens the lottery panel instead of ending
        // the run.
        GameManager.lotteryTickets = tokens;
        Do("GameManager.StartGame");
        Until(() => Find<GameManager>().lotteryPanel.activeSelf);
        var wheel = Find<FortuneWheel>();
        if (segment > 0)
            RestOn(wheel, segment);
        return wheel;
    }

    static void RestOn(FortuneWheel wheel, int segment)
    {
        wheel.speed = 0;
        // Clears the wheel rotation, then turns it 45 × (1 − k) degrees about z: segment 3 turns
        // -90, segment 8 turns -315, and segment 1 turns 0.
        wheel.target.rotation = new Quaternion();
        wheel.target.Rotate(new Vector3(0, 0, 45 * (1 - segment)));
    }

    [Fact]
    public void WheelStopsOnASegmentAndPaysOnce()
    {
        OpenWheel(1);
        Do("wait 1");
        Assert.Equal("ROLLING", Text("Won"));
        // Left to spin from the seeded start, the wheel stops on the 500-coin prize.
        Do("FortuneWheel.StopWheel");
        Until(() => Text("Won") != "ROLLING");
        Do("wait 1");
        Assert.Equal("500 COINS", Text("Won"));
        Assert.Equal(500, Find<GameManager>().coins);
        Assert.Equal(0, GameManager.lotteryTickets);
        Until(() => Find<GameManager>().startPanel.activeSelf);
        // Reopening the panel with no tickets left shows that stopping without a ticket pays
        // nothing and leaves "ROLLING".
        Find<GameManager>().lotteryPanel.SetActive(true);
        RestOn(Find<FortuneWheel>(), 3);
        Do("FortuneWheel.StopWheel", "wait 0.1");
        Assert.Equal("ROLLING", Text("Won"));
        Assert.Equal(0, GameManager.lotteryTickets);
    }

    [Fact]
    public void WheelSpendsATokenAPrizeSpinsAgainWhileTokensRemainElseEndsRun()
    {
        FortuneWheel wheel = OpenWheel(1, 4);
        Do("FortuneWheel.StopWheel", "wait 0.1");
        Assert.Equal("3+ TOKENS", Text("Won"));
        // The spin spends one ticket and the prize adds three, so 1 − 1 + 3 leaves 3.
        Assert.Equal(3, GameManager.lotteryTickets);
        // With tickets left the wheel can spin again; while spinning the text shows ". . X . ."
        // and the object named "1" keeps moving.
        wheel.speed = 15;
        Do("wait 2");
        Assert.Equal(". . X . .", Text("Won"));
        Vector3 turning = Named("1").transform.position;
        Do("wait 0.1");
        Assert.NotEqual(turning, Named("1").transform.position);
        // Segment 8 takes the coins from 150 to 300 and spends the last ticket, so the run ends
        // and 300 is saved.
        RestOn(wheel, 8);
        GameManager.lotteryTickets = 1;
        Find<GameManager>().coins = 150;
        Do("FortuneWheel.StopWheel", "wait 0.1");
        Assert.Equal(300, Find<GameManager>().coins);
        Assert.Equal(0, GameManager.lotteryTickets);
        Do("wait 2");
        Assert.True(Find<GameManager>().startPanel.activeSelf);
        Assert.Equal(300, PlayerPrefs.GetInt("coin", 0));
    }

    [Fact]
    public void LifePrizeGoesOnAndBlastKillScoresHealthLeft()
    {
        OpenWheel(1, 1);
        var gm = Find<GameManager>();
        Enemy[] before = Enemies;
        int score = GameManager.score;
        Do("FortuneWheel.StopWheel", "wait 0.1");
        Assert.Equal("Life", Text("Won"));
        Assert.False(gm.lotteryPanel.activeSelf || gm.refreshPanel.activeSelf);
        Assert.Equal(1, GameManager.lotteryTickets);
        // Enemies missing after the life prize are those removed by the blast; their components
        // are still readable.
        Enemy[] cleared = before.Except(Enemies).ToArray();
        Assert.NotEmpty(cleared);
        // The blast scores the health each cleared enemy had left, not a fixed amount per kill.
        Assert.Equal(score + cleared.Sum(e => e.health), GameManager.score);
        Assert.All(Enemies, e => Assert.True(e.enabled));
        foreach (var e in Enemies)
            e.gameObject.SetActive(false);
        // With every enemy switched off, the blast effect is gone after half a second.
        Do("wait 0.5");
        Assert.Null(Named("refresh_blast(Clone)"));
    }

    [Fact]
    public void LastEnemyDeadWinsLevelAndStoresRunCoins()
    {
        Do("GameManager.StartGame");
        // Killing every enemy in one frame both raises the saved level from 1 to 2 and banks these
        // 7 run coins.
        Find<GameManager>().coins = 7;
        foreach (var e in Enemies)
            e.health = 0;
        Do("wait 0.02");
        Assert.Equal(2, PlayerPrefs.GetInt("level", 1));
        Assert.Equal(7, PlayerPrefs.GetInt("coin", 0));
        Assert.True(Find<GameManager>().startPanel.activeSelf);
    }

    [Fact]
    public void CharacterUnlockSelectAndShow()
    {
        PlayerPrefs.SetInt("coin", 1000);
        // With one character owned, the second costs 1000; buying it spends all 1000 coins and a
        // second press selects it.
        Do("HomeUI.Player2");
        Assert.Equal("Unlock (1000coins)", Text("Select"));
        Do("HomeUI.SelectPlayer");
        Assert.Equal(0, PlayerPrefs.GetInt("coin", 0));
        Do("HomeUI.SelectPlayer");
        Assert.Equal("Selected", Text("Select"));
        Do("HomeUI.PlayerSelection", "HomeUI.Player1", "HomeUI.ClosePlayerSelection");
        // The saved index is the button number minus one: Player1 saves 1 here only because
        // Player2 was chosen before, and Player11 later saves 10.
        Assert.Equal(1, PlayerPrefs.GetInt("selectedPlayer", 0));
        Assert.True(Named("Character2").activeSelf);
        Assert.False(Named("Character1").activeSelf);
    }

    [Fact]
    public void UnlockCostsThousandTimesUnlockedAndLastIsForSupporters()
    {
        // Two characters owned makes the next unlock cost 2000, so 1999 coins buy nothing and the
        // count stays at 2.
        PlayerPrefs.SetInt("player", 2);
        PlayerPrefs.SetInt("coin", 1999);
        Do("HomeUI.Player4");
        Assert.Equal("Unlock (2000coins)", Text("Select"));
        Do("HomeUI.SelectPlayer", "HomeUI.Player5");
        Assert.Equal(2, PlayerPrefs.GetInt("player", 0));
        Assert.Equal(1999, PlayerPrefs.GetInt("coin", 0));
        Assert.True(Named("Character4").activeSelf);
        Do("HomeUI.Player11");
        Assert.Equal("Supporters Only", Text("Select"));
        Assert.False(Named("Character11").activeSelf);
        PlayerPrefs.SetInt("vip", 100);
        // With "vip" at 100 the supporters' character selects without spending coins.
        Do("HomeUI.Player11", "HomeUI.SelectPlayer");
        Assert.True(Named("Character11").activeSelf);
        Assert.Equal(10, PlayerPrefs.GetInt("selectedPlayer", 0));
        Assert.Equal(1999, PlayerPrefs.GetInt("coin", 0));
    }

    [Fact]
    public void MenusAndSettings()
    {
        var home = Find<HomeUI>();
        Do("HomeUI.Setting");
        Assert.True(home.settingPanel.activeSelf);
        // Runs several menu commands in a row; only the settings panel, the animator flags, the
        // rate link and the volume are checked afterwards.
        Do("HomeUI.SettingOff", "HomeUI.Store", "HomeUI.SceneSelection", "HomeUI.CloseUpgrades", "HomeUI.RateNow", "HomeUI.Sound 0.4");
        Assert.False(home.settingPanel.activeSelf);
        Assert.True(home.startAnim.bools["shop"] && home.startAnim.bools["scene"] && !home.startAnim.bools["upgrade"]);
        Assert.Contains("[open url] market://details", output.ToString());
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("vol", 1));
        Assert.Equal(0.4f, AudioListener.volume);
        Do("HomeUI.Vibration");
        Assert.Equal(Color.red, home.vibrationImage.color);
        Assert.Equal(0, PlayerPrefs.GetInt("vib", 100));
        Do("HomeUI.Vibration");
        Assert.Equal(Color.green, home.vibrationImage.color);

        var ui = Find<UIScript>();
        Do("UIScript.SettingButton");
        Assert.True(ui.GetComponent<Animator>().bools["Open"]);
        Do("UIScript.SettingButton", "UIScript.Playerview Level", "UIScript.SpeedButton", "UIScript.Result");
        Assert.False(ui.GetComponent<Animator>().bools["Open"]);
        Assert.False(ui.Level.activeSelf);
        Assert.True(ui.Speed.activeSelf && !ui.Damage.activeSelf && !ui.Coin.activeSelf);
        Assert.True(ui.GameReject.activeSelf);
    }

    [Fact]
    public void UpgradeBuysSelectedAndPricesByTheRules()
    {
        PlayerPrefs.SetInt("coin", 100);
        Do("Upgrades.FirePower");
        // Reseeds the Unity source to 3 and builds a System.Random with the same seed, on the
        // expectation that both give the same draws.
        UnityEngine.Random.InitState(3);
        var twin = new System.Random(3);
        Do("Upgrades.UpgradeButton");
        // The twin repeats the price calculation: a base price from one draw, then a second draw
        // adds 30 to 49 percent, truncated to an int.
        int price = 1 + twin.Next(2, 8);
        Assert.Equal((int)(twin.Next(30, 50) * price / 100f + price), PlayerPrefs.GetInt("coinpower", 1));
        Assert.Equal(99, PlayerPrefs.GetInt("coin", 0));
        Assert.Equal("12%", Text("Percent"));

        Do("Upgrades.FireSpeed", "Upgrades.UpgradeButton");
        Assert.Equal(0.55f, Find<Player>().shootingspeed, 3);
        Assert.Equal("Fire Speed", Text("UpgradeName"));
        // After the fire speed is set to 0.1, a further upgrade still costs one coin, leaving 98.
        PlayerPrefs.SetFloat("firespeed", 0.1f);
        Do("Upgrades.UpgradeButton");
        Assert.Equal(98, PlayerPrefs.GetInt("coin", 0));

        // With "coinearn" at 500 the offline-earning price shows red and the purchase does
        // nothing, so coins stay at 98.
        PlayerPrefs.SetInt("coinearn", 500);
        Do("Upgrades.OfflineEarn", "Upgrades.UpgradeButton");
        Assert.Equal("Offline Earning", Text("UpgradeName"));
        Assert.Equal(Color.red, Named("Price").GetComponent<Text>().color);
        Assert.Equal(98, PlayerPrefs.GetInt("coin", 0));
    }

    // Starts again, as after a time away, with the last earning minutes ago.
    static void ComeBackAfter(double minutes, int level = 1)
    {
        PlayerPrefs.SetInt("level", level);
        // Stores the last earning time as ticks a given number of minutes ago, then restarts so
        // startup works out the earnings.
        PlayerPrefs.SetString("earn", DateTime.Now.AddMinutes(-minutes).Ticks.ToString());
        Program.Start();
    }

    [Fact]
    public void OfflineEarningsOfferedAndCollected()
    {
        ComeBackAfter(10);
        Assert.Equal("10", Text("OfflineEarned"));
        Do("Upgrades.ColletOfflineEarning");
        Assert.Equal(10, PlayerPrefs.GetInt("coin", 0));
        Assert.False(Named("OfflineEarnPanel").activeSelf);
    }

    [Fact]
    public void OfflineEarningsNeedMoreThanAMinuteAndAreCapped()
    {
        // Under a minute away nothing is offered; 200 minutes at level 1 is capped at 50, while 10
        // minutes gives 10.
        ComeBackAfter(0.9);
        Assert.False(Named("OfflineEarnPanel").activeSelf);
        ComeBackAfter(200, 1);
        Assert.Equal("50", Text("OfflineEarned"));
    }

    [Fact]
    public void RewardedVideoPaysTripleOnlyWhenFinished()
    {
        ComeBackAfter(10);
        Advertisement.result = ShowResult.Skipped;
        Do("Upgrades.ShowRewardedAd");
        Assert.Equal(0, PlayerPrefs.GetInt("coin", 0));
        Assert.True(Named("OfflineEarnPanel").activeSelf);
        Advertisement.result = ShowResult.Finished;
        // Only a finished video pays, at three times the offer: 10 becomes 30 and the panel
        // closes.
        Do("Upgrades.ShowRewardedAd");
        Assert.Equal(30, PlayerPrefs.GetInt("coin", 0));
        Assert.False(Named("OfflineEarnPanel").activeSelf);
    }

    [Fact]
    public void AdsShowUnlessRemoved()
    {
        Do("GoogleAds.ShowBanner", "GoogleAds.DestroyBanner", "GoogleAds.RequestInterstitial", "GoogleAds.ShowInter");
        Assert.Contains("[ad] banner shown", output.ToString());
        Assert.Contains("[ad] banner destroyed", output.ToString());
        Assert.Contains("[ad] interstitial shown", output.ToString());
        PlayerPrefs.SetInt("ad", 10);
        Do("GoogleAds.ShowInter");
        // Splitting on the phrase gives two parts only if it appears once, so the second
        // interstitial was not shown after "ad" became 10.
        Assert.Equal(2, output.ToString().Split("interstitial shown").Length);
    }

    [Fact]
    public void StorePacksGrantAfterPaymentOnly()
    {
        // Through the command path Store1 throws and grants nothing, as the 10000 coins after the
        // direct call show.
        Assert.Throws<ArgumentException>(() => Do("HomeUI.Store1"));
        var home = Find<HomeUI>();
        home.Store1();
        Assert.Equal((10000, 100, 0), (PlayerPrefs.GetInt("coin", 0), PlayerPrefs.GetInt("ad", 0), PlayerPrefs.GetInt("vip", 0)));
        home.Store2();
        home.Store3();
        home.Store4();
        Assert.Equal((860000, 100, 100), (PlayerPrefs.GetInt("coin", 0), PlayerPrefs.GetInt("ad", 0), PlayerPrefs.GetInt("vip", 0)));
    }
}
