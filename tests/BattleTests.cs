using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Game;
using Game.AI;
using Game.Tank;
using Game.UI;
using PlayerInfo;
using UnityEngine;
using Xunit;
using static Game.Tank.TankConstructor;

/// <summary>Battle scene helpers shared by the battle and bot tests.</summary>
static class Battle
{
    /// <summary>
    /// Starts a scene on a fresh profile (setup may change it first) with a fixed random seed, then lets 0.1 s pass.
    /// </summary>
    public static void Start(string scene = "FirstLevel", int seed = 3, Action setup = null)
    {
        Profile.Fresh();
        if (setup != null)
        {
            Dordevel.SavePrefs.Init();
            PlayerInfoInitializer.Init();
            setup();
        }
        Environment.SetEnvironmentVariable("UNITY_SEED", seed.ToString());
        Host.Start(scene);
        Wait(0.1f);
    }

    public static string Wait(float seconds) => Host.Run("wait " + seconds.ToString(CultureInfo.InvariantCulture));

    public static TankObject Player => GameInfo.PlayerTank;

    public static List<TankObject> Team(int team) => GameInfo.Tanks.Where(t => t.TankController.Team == team).ToList();

    /// <summary>Stops every bot and parks every tank but the player and keep far off the map.</summary>
    public static void Hold(params TankObject[] keep)
    {
        for (int i = 0; i < GameInfo.Tanks.Count; i++)
        {
            TankObject t = GameInfo.Tanks[i];
            if (t == Player)
                continue;
            TankDuelist duelist = t.GetComponent<TankDuelist>();
            if (duelist != null)
                duelist.enabled = false;
            t.TankController.SetControl(null);
            if (!keep.Contains(t))
                Put(t, 200 + 20 * i, 200);
        }
    }

    /// <summary>Puts a tank at (x, 0, z) facing yaw, dropping any queued body move.</summary>
    public static void Put(TankObject t, float x, float z, float yaw = 0)
    {
        var pos = new Vector3(x, 0, z);
        t.TankController.Place(pos, new Vector3(0, yaw, 0));
        var body = t.GetComponent<Rigidbody>();
        body.position = pos;
        body.rotation = Quaternion.Euler(0, yaw, 0);
    }

    /// <summary>Gives the player shield, mine and heal-spot cards (action slots 0, 1, 2).</summary>
    public static void EquipActions()
    {
        for (int id = 10; id <= 12; id++)
        {
            if (PlayerCards.Equipped.Any(c => c.ID == id))
                continue;
            HangarTests.Add(id, CardBase.CardRare.Rare, equip: true);
        }
    }

    /// <summary>Screen point of a tank's tap collider.</summary>
    public static Vector3 ScreenOf(TankObject t) => Camera.main.WorldToScreenPoint(t.transform.position + Vector3.up * 2.6f);

    public static bool Near(Vector3 a, Vector3 b, float d = 0.05f) => (a - b).magnitude < d;
}

public class BattleTests
{
    static TankObject Player => Battle.Player;

    static TankObject Enemy(int i = 0) => Battle.Team(1)[i];

    // J12, J4: the hangar's battle button loads the battle behind the loading screen.
    [Fact]
    public void BattleStartsFromHangarButton()
    {
        Battle.Start("Hangar");
        string output = Host.Run("tap BattleButton");
        output += Battle.Wait(0.5f);
        Assert.Contains("battle_started", output);
        Assert.Contains("load_time", output);
        Assert.Equal("FirstLevel", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("LoadLevel/Title", Host.Run("screen"));
        Assert.Equal(6, GameInfo.Tanks.Count);
        Assert.Equal(3, Battle.Team(0).Count);
        Assert.Equal(3, Battle.Team(1).Count);
        Assert.Equal(6, GameInfo.Tanks.Select(t => t.TankController.Name).Distinct().Count());
        Assert.Equal(5, GameInfo.Tanks.Count(t => t.GetComponent<TankDuelist>() != null));
        Assert.Null(Player.GetComponent<TankDuelist>());
    }

    [Fact]
    public void TanksStartAtTheirTeamsPoints()
    {
        Profile.Fresh();
        Host.Start("FirstLevel");
        var map = UnityEngine.Object.FindObjectOfType<MapInfo>();
        foreach (var t in GameInfo.Tanks)
        {
            var points = map.GetRespPoints(t.TankController.Team);
            Assert.Contains(points, p => Battle.Near(p.position, t.transform.position));
        }
        Assert.Equal(6, GameInfo.Tanks.Select(t => t.transform.position).Distinct().Count());
    }

    // J13: a drag on the joystick drives and turns the player's tank.
    [Fact]
    public void JoystickDrivesAndTurnsTank()
    {
        Battle.Start();
        Battle.Hold();
        Vector3 start = Player.transform.position;
        // Up on the stick is world -x with the arena camera.
        string world = Host.Run("drag MoveControll/Joystick 230 230 230 380", "world");
        Vector3 moved = Player.transform.position - start;
        Assert.True(moved.x < -0.5f, "moved " + moved);
        Assert.True(Mathf.Abs(moved.z) < 0.3f, "moved " + moved);
        Assert.True(Player.transform.forward.x < -0.7f, "forward " + Player.transform.forward);
        Assert.Contains(Player.name, world);
    }

    // J14: holding fire kills an enemy in range; kill message, health bar, respawn 5 s later.
    [Fact]
    public void HoldingFireKillsEnemyWhoRespawns()
    {
        Battle.Start();
        TankObject enemy = Enemy();
        Battle.Hold(enemy);
        Vector3 p = Player.transform.position;
        Battle.Put(enemy, p.x, p.z + 15, 180);
        string screen = Host.Run("wait 0.5", "screen");
        Assert.Contains("Bar_" + enemy.TankController.Name, screen);
        Host.Run("hold ButtonsField/Panel/Fire");
        for (int i = 0; i < 600 && enemy.TankController.IsActive; i++)
            Battle.Wait(0.1f);
        Host.Run("release ButtonsField/Panel/Fire");
        Assert.False(enemy.TankController.IsActive);
        Assert.Equal(1, GameInfo.Kills[Player.TankController]);
        Assert.Equal(1, GameInfo.Deaths[enemy.TankController]);
        Assert.Equal(1, GameInfo.TeamKills[0]);
        Assert.True(GameInfo.Shots[Player.TankController] > 1);
        Assert.Contains(enemy.TankController.Name.ToUpper(), Host.Run("screen"));

        Battle.Wait(4.6f);
        Assert.False(enemy.TankController.IsActive);
        Battle.Wait(0.5f);
        Assert.True(enemy.TankController.IsActive);
        Assert.Equal(1, enemy.TankController.HealthAmount);
        Assert.Contains(UnityEngine.Object.FindObjectOfType<MapInfo>().GetRespPoints(1), pt => Battle.Near(pt.position, enemy.transform.position));
    }

    // J15: the three action buttons place a shield, a mine and a heal spot.
    [Fact]
    public void ActionButtonsPlaceShieldMineAndHealSpot()
    {
        Battle.Start(setup: Battle.EquipActions);
        TankObject enemy = Enemy();
        Battle.Hold(enemy);
        Vector3 p = Player.transform.position;

        // Shield two units ahead stops an enemy bullet aimed at the player.
        Host.Run("tap ButtonsField/Panel/Action1", "wait 0.1");
        ShieldObject shield = UnityEngine.Object.FindObjectOfType<ShieldObject>();
        Assert.NotNull(shield);
        float health = Player.TankController.Health;
        BulletController.Launch(BulletController.BulletsType.Bullet, p + new Vector3(0, 1, 12), p + Vector3.up, 50, 1, 60, 40);
        Battle.Wait(0.5f);
        Assert.Equal(health, Player.TankController.Health);
        Assert.True(shield.HealthAmount < 1);

        // Mine two units behind takes the enemy driving over it, and only that one of two arriving together.
        Host.Run("tap ButtonsField/Panel/Action2", "wait 0.1");
        MineObject mine = UnityEngine.Object.FindObjectOfType<MineObject>();
        Assert.NotNull(mine);
        TankObject other = Enemy(1);
        float enemyHealth = enemy.TankController.Health, otherHealth = other.TankController.Health;
        Battle.Put(enemy, mine.transform.position.x, mine.transform.position.z);
        Battle.Put(other, mine.transform.position.x, mine.transform.position.z);
        Battle.Wait(0.2f);
        Assert.Equal(enemyHealth - 300, enemy.TankController.Health, 1);
        Assert.Equal(otherHealth, other.TankController.Health, 1);
        Assert.True(mine == null);

        // Heal spot under the damaged player heals 50 per second.
        Player.TankController.Hit(300, null);
        health = Player.TankController.Health;
        Host.Run("tap ButtonsField/Panel/Action3", "wait 2");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<HealSpotObject>());
        Assert.InRange(Player.TankController.Health - health, 80, 105);
        Assert.Equal(3, GameInfo.SkillsUsed[Player.TankController]);
    }

    // J14: the shotgun's pellets spread by the scatter, each on its own path.
    [Fact]
    public void ShotgunPelletsSpread()
    {
        Battle.Start(setup: () => HangarTests.Add(7, equip: true));
        Battle.Hold();
        Player.WeaponController.ShootWeapon();
        var pellets = UnityEngine.Object.FindObjectsOfType<BulletBase>().Where(b => b.IsActive).ToList();
        Assert.Equal(5, pellets.Count);
        Assert.Equal(5, pellets.Select(b => b.transform.forward).Distinct().Count());
    }

    // J16: auto-target picks the nearest visible enemy, a tap selects another, the marker follows the scatter.
    [Fact]
    public void TapSelectsEnemyAndAutoTargetPicksNearest()
    {
        Battle.Start();
        TankObject near = Enemy(0), far = Enemy(1);
        Battle.Hold(near, far);
        Vector3 p = Player.transform.position;
        Battle.Put(near, p.x, p.z + 8);
        Battle.Put(far, p.x - 12, p.z);
        Battle.Wait(0.3f);
        var locker = UnityEngine.Object.FindObjectOfType<TargetLocker3D>();
        Assert.Same(near.TankController, locker.Target);

        Vector3 sp = Battle.ScreenOf(far);
        Host.Run(string.Format(CultureInfo.InvariantCulture, "tapat {0:F0} {1:F0}", sp.x, sp.y), "wait 0.05");
        Assert.Same(far.TankController, locker.Target);
        Assert.Equal(1, PlayerTargetting.targetSelected);
        Assert.Equal(2 + Player.WeaponController.GetScatter(), locker.transform.localScale.x, 2);
        float wide = locker.transform.localScale.x;
        Battle.Wait(2);
        Assert.True(locker.transform.localScale.x < wide);
        Assert.True(Battle.Near(locker.transform.position, far.TankController.Center));
    }

    // J16: an enemy in the hiding zone is unseen until it shoots or is hit.
    [Fact]
    public void EnemyInBushHiddenUntilItShoots()
    {
        Battle.Start();
        TankObject enemy = Enemy();
        Battle.Hold(enemy);
        Battle.Put(Player, 0, -16);
        Battle.Put(enemy, 0, 2);
        Battle.Wait(0.5f);
        Assert.False(enemy.TankController.IsVisible);
        Assert.DoesNotContain(enemy, VisibilityController.GetTeamVisible(0));
        Assert.All(enemy.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        Assert.DoesNotContain("Bar_" + enemy.TankController.Name, Host.Run("screen"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<TargetLocker3D>());

        enemy.WeaponController.ShootWeapon();
        Battle.Wait(0.2f);
        Assert.Contains(enemy, VisibilityController.GetTeamVisible(0));
        Assert.All(enemy.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
        Assert.Contains("Bar_" + enemy.TankController.Name, Host.Run("screen"));
        Battle.Wait(4);
        Assert.DoesNotContain(enemy, VisibilityController.GetTeamVisible(0));
        enemy.TankController.Hit(1, Player.TankController);
        Assert.Contains(enemy, VisibilityController.GetTeamVisible(0));
    }

    // J18: driving over a pickup takes it; it comes back later.
    [Fact]
    public void PickupsAreTakenAndReturn()
    {
        Battle.Start();
        Battle.Hold();
        var places = UnityEngine.Object.FindObjectsOfType<CollectablePlace>();
        CollectablePlace health = places.First(c => c.GetComponentInChildren<CollectableHealth>(true) != null);
        CollectablePlace bonus = places.First(c => c.GetComponentInChildren<CollectableBonus>(true) != null);
        Player.TankController.Hit(300, null);
        float hp = Player.TankController.Health;
        Battle.Put(Player, health.transform.position.x, health.transform.position.z);
        Battle.Wait(0.2f);
        Assert.Equal(hp + 40, Player.TankController.Health, 1);
        Assert.False(health.IsReady);

        float damage = Player.TankParams[TankParams.ParamType.Damage];
        Battle.Put(Player, bonus.transform.position.x, bonus.transform.position.z);
        Battle.Wait(0.2f);
        Assert.Equal(damage * 1.5f, Player.TankParams[TankParams.ParamType.Damage], 3);
        Assert.False(bonus.IsReady);

        Battle.Put(Player, 0, -22);
        // A respawn meanwhile does not bring them back early.
        Enemy().TankController.Hit(100000, null);
        Battle.Wait(19);
        Assert.False(health.IsReady);
        Battle.Wait(1.5f);
        Assert.True(health.IsReady);
        Assert.True(bonus.IsReady);
    }

    // J19: after 240 s the results, rewards, battle_over and an ad; Hangar -> BattleReward -> Close.
    [Fact]
    public void RoundEndsWithResultsRewardAndReturnToHangar()
    {
        Battle.Start();
        Battle.Hold();
        Enemy().TankController.Hit(Enemy().TankController.Health, Player.TankController);
        int money = Money.Get(Money.Param.Money);
        int exp = Money.Get(Money.Param.Experience);
        string output = Battle.Wait(239);
        Assert.DoesNotContain("battle_over", output);
        output = Battle.Wait(3) + Host.Run("screen");
        Assert.Contains("battle_over", output);
        Assert.Contains("state=won", output);
        Assert.Contains("[Ads] Show", output);
        Assert.Contains("VICTORY", output);
        foreach (var t in GameInfo.Tanks)
            Assert.Contains(t.TankController.Name, output);
        int reward = 40 + 5 + (int)(GameInfo.DamageDone[Player.TankController] / 20);
        Assert.Equal(money + reward, Money.Get(Money.Param.Money));
        Assert.Equal(exp + 50 + (int)(GameInfo.DamageDone[Player.TankController] / 20), Money.Get(Money.Param.Experience) - (int)(GameInfo.DamageTaken[Player.TankController] / 40));
        Battle.Wait(5);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameOverWindow>());

        output = Host.Run("tap GameOverTwoTeams/Window/HangarButton", "screen");
        Assert.Contains("BattleReward/Window/Case/Title: CASE", output);
        Assert.Contains(reward.ToString(), output);
        Host.Run("tap BattleReward/Window/CloseButton", "wait 1");
        Assert.Equal("Hangar", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // A level gained here opens the level-up case, which may add more money.
        Assert.True(Money.Get(Money.Param.Money) >= money + reward);
    }

    // Damage is full to half range, then falls linearly; past the range it is 0, not negative.
    // A slow bullet fired just after the round starts still hits: the start's pending trail hides do not end its flight.
    [Theory]
    [InlineData(100, 30, 10)]
    [InlineData(100, 75, 5)]
    [InlineData(10, 15, 0)]
    [InlineData(100, 30, 10, 40)]
    public void BulletDamageFallsOffPastHalfRange(float range, float faceDistance, float expected, float speed = 1000)
    {
        Battle.Start();
        TankObject enemy = Enemy();
        Battle.Hold(enemy);
        float half = enemy.GetComponentsInChildren<BoxCollider>().First(c => c.gameObject.layer == 10).size.z / 2;
        Battle.Put(enemy, 0, -60 + faceDistance + half);
        float health = enemy.TankController.Health;
        BulletController.Launch(BulletController.BulletsType.Bullet, new Vector3(0, 1, -60), new Vector3(0, 1, 0), 10, 0, speed, range);
        Battle.Wait(0.3f + faceDistance / speed);
        Assert.Equal(expected, health - enemy.TankController.Health, 2);
    }

    // The shooter itself is passed through; a team-mate is hit but not damaged; team -1 damages anyone.
    [Theory]
    [InlineData(true, 1, 0)]
    [InlineData(false, 1, 0)]
    [InlineData(false, -1, 10)]
    [InlineData(false, 0, 10)]
    public void BulletSkipsSelfAndTeam(bool self, int team, float expected)
    {
        Battle.Start();
        TankObject enemy = Enemy();
        Battle.Hold(enemy);
        Battle.Put(enemy, 0, -50);
        float health = enemy.TankController.Health;
        BulletController.Launch(BulletController.BulletsType.Bullet, new Vector3(0, 1, -60), new Vector3(0, 1, 0), 10, team, 60, 40,
            self ? enemy.TankController : null);
        Battle.Wait(0.5f);
        Assert.Equal(expected, health - enemy.TankController.Health, 2);
    }

    // Respawn takes the first team point more than 2 units from every tank, else the one farthest from its nearest tank.
    [Fact]
    public void RespawnPicksFreeOrFarthestPoint()
    {
        Battle.Start();
        Battle.Hold();
        List<TankObject> red = Battle.Team(1);
        Transform[] points = UnityEngine.Object.FindObjectOfType<MapInfo>().GetRespPoints(1);
        Battle.Put(red[1], points[0].position.x, points[0].position.z);
        red[0].TankController.Hit(100000, null);
        Battle.Wait(5.5f);
        Assert.True(Battle.Near(red[0].transform.position, points[1].position));

        Battle.Put(red[0], 200, 250);
        Battle.Put(red[2], points[1].position.x, points[1].position.z);
        Battle.Put(Player, points[2].position.x + 1.5f, points[2].position.z);
        red[0].TankController.Hit(100000, null);
        Battle.Wait(5.5f);
        Assert.True(Battle.Near(red[0].transform.position, points[2].position));
    }

    // Money 40 on a win + 5 a kill + damage/20; a draw is no win, logged as "draw".
    [Theory]
    [InlineData(3, 1, "won", 40)]
    [InlineData(2, 2, "draw", 0)]
    [InlineData(0, 2, "lose", 0)]
    public void RewardFollowsTeamKills(int blue, int red, string state, int winBonus)
    {
        Battle.Start();
        Battle.Hold();
        GameInfo.TeamKills[0] = blue;
        GameInfo.TeamKills[1] = red;
        GameInfo.Kills[Player.TankController] = 2;
        GameInfo.DamageDone[Player.TankController] = 450;
        GameInfo.DamageTaken[Player.TankController] = 300;
        int money = Money.Get(Money.Param.Money), exp = Money.Get(Money.Param.Experience);
        var window = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GameOverTwoTeams")).GetComponentInChildren<GameOverWindow>();
        string log = Profile.Capture(window.Show);
        Assert.Contains("logEvent battle_over {state=" + state + ", kill=2, damage=450,", log);
        Assert.Equal(money + winBonus + 10 + 22, Money.Get(Money.Param.Money));
        Assert.Equal(exp + (winBonus > 0 ? 50 : 0) + 22 + 7, Money.Get(Money.Param.Experience));
        string screen = Host.Run("screen");
        Assert.Contains(winBonus > 0 ? "VICTORY" : "DEFEAT", screen);
    }

    // A tank in a hiding zone is seen only by an enemy in the same zone or close by, or after shooting or a hit.
    [Fact]
    public void VisibilityRuleForHidingZone()
    {
        Battle.Start();
        TankObject enemy = Enemy(), ally = Battle.Team(0)[1];
        Battle.Hold(enemy, ally);
        Battle.Put(Player, 0, -20);
        Battle.Put(ally, -20, -20);
        Battle.Put(enemy, 3, 3);
        Battle.Wait(0.2f);
        Assert.DoesNotContain(enemy, VisibilityController.GetTeamVisible(0));
        Assert.Contains(Player, VisibilityController.GetTeamVisible(1));
        Assert.DoesNotContain(enemy, VisibilityController.GetTeamVisible(1));

        Battle.Put(ally, -3, -3);
        Battle.Wait(0.2f);
        Assert.Contains(enemy, VisibilityController.GetTeamVisible(0));

        Battle.Put(ally, 3, 8.5f);
        Battle.Wait(0.2f);
        Assert.Contains(enemy, VisibilityController.GetTeamVisible(0));
        Battle.Put(ally, 3, 10);
        Battle.Wait(0.2f);
        Assert.DoesNotContain(enemy, VisibilityController.GetTeamVisible(0));
        ally.TankController.Hit(100000, null);
        Battle.Put(ally, 3, 8.5f);
        Battle.Wait(0.2f);
        Assert.DoesNotContain(enemy, VisibilityController.GetTeamVisible(0));
    }

    // Bonuses add to the multiplier and expire after their time (wall clock), through TankController's update.
    [Fact]
    public void BonusExpiresAfterItsTime()
    {
        Battle.Start();
        Battle.Hold();
        TankParams p = Player.TankParams;
        float damage = p[TankParams.ParamType.Damage];
        var bonus = new TankParams.Bonus { Time = 0.2f, Values = new[] { new TankParams.ParamValue { Type = TankParams.ParamType.Damage, Value = 0.5f } } };
        p.AddBonus(bonus);
        p.AddBonus(bonus);
        Assert.Equal(damage * 2, p[TankParams.ParamType.Damage], 3);
        Battle.Wait(0.1f);
        Assert.Equal(damage * 2, p[TankParams.ParamType.Damage], 3);
        Thread.Sleep(300);
        Battle.Wait(0.1f);
        Assert.Equal(damage, p[TankParams.ParamType.Damage], 3);
    }

    // The gun fires once per ShootDelay; an action weapon once per UseDelay.
    [Fact]
    public void ReloadAndActionDelays()
    {
        Battle.Start(setup: Battle.EquipActions);
        Battle.Hold();
        WeaponController w = Player.WeaponController;
        w.ShootWeapon();
        w.ShootWeapon();
        Assert.Equal(1, GameInfo.Shots[Player.TankController]);
        Assert.True(w.GetWeaponDelay() > 0.9f);
        Battle.Wait(Player.Weapon.ShootDelay - 0.2f);
        w.ShootWeapon();
        Assert.Equal(1, GameInfo.Shots[Player.TankController]);
        Battle.Wait(0.3f);
        Assert.Equal(0, w.GetWeaponDelay());
        w.ShootWeapon();
        Assert.Equal(2, GameInfo.Shots[Player.TankController]);

        w.UseAction(0);
        w.UseAction(0);
        Assert.Equal(1, GameInfo.SkillsUsed[Player.TankController]);
        Assert.True(w.GetActionWeaponDelay(0) > 0.9f);
        Battle.Wait(Player.ActionWeapons[0].UseDelay + 0.2f);
        Assert.Equal(0, w.GetActionWeaponDelay(0));
        w.UseAction(0);
        Assert.Equal(2, GameInfo.SkillsUsed[Player.TankController]);
    }
}
