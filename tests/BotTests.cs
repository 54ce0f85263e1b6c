/*
 * Tests for the bots: a full round with bots playing, name generation, deck power generation, bot
 * strength scaled by the player's record, and TankDuelist behaviour (closing in, using actions,
 * resting while dead, choosing targets, aiming by skill). Most tests start a seeded scene with
 * Battle.Start, freeze the other tanks with Battle.Hold, place tanks with Battle.Put and advance
 * game time with Battle.Wait before checking GameInfo counters or scene objects. ActionBot builds
 * one extra bot by hand, in this order: cards, team, name, renderer, registration in GameInfo,
 * placement, Init, then an added TankDuelist.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.AI;
using Game.Tank;
using PlayerInfo;
using UnityEngine;
using Xunit;
using static Game.Tank.TankConstructor;

public class BotTests
{
    /// <summary>
    /// Re-read from GameInfo on each access, so after a second Battle.Start it lists the new
    /// scene's tanks.
    /// </summary>
    static List<TankObject> Bots => GameInfo.Tanks.Where(t => t != Battle.Player).ToList();

    // J17: with the player only waiting, the bots roam, fight, use actions and fill the score and results.
    [Fact]
    public void BotsPlayTheRound()
    {
        Battle.Start(seed: 11, setup: Battle.EquipActions);
        // Positions are keyed by tank, so the roaming check compares each bot with its own spawn;
        // at least 4 of the 5 bots must have moved more than 5 units in 20 s.
        var spawn = Bots.ToDictionary(t => t, t => t.transform.position);
        Battle.Wait(20);
        Assert.True(Bots.Count(t => (t.transform.position - spawn[t]).magnitude > 5) >= 4);
        // 20 + 222 = 242 s of battle, which is past the 240 s round length, so the results screen
        // is already up.
        string output = Battle.Wait(222) + Host.Run("screen");
        Assert.True(Bots.Sum(t => GameInfo.Shots[t.TankController]) > 20);
        Assert.True(Bots.Sum(t => GameInfo.SkillsUsed[t.TankController]) > 0);
        Assert.True(GameInfo.TeamKills[0] + GameInfo.TeamKills[1] > 0);
        Assert.True(GameInfo.DamageTaken[Battle.Player.TankController] > 0);
        Assert.Contains("battle_over", output);
        foreach (var t in GameInfo.Tanks)
            Assert.Contains("Row/Name: " + t.TankController.Name, output);
        // One results row with a Death column for each of the 6 tanks.
        Assert.Equal(6, output.Split('\n').Count(l => l.Contains("Row/Death: ")));
    }

    [Fact]
    public void BotNamesDifferUntilReset()
    {
        BotNames.Reset();
        var names = Enumerable.Range(0, 30).Select(i => BotNames.GetName()).ToList();
        // Between resets no name repeats, even across 30 calls.
        Assert.Equal(30, names.Distinct().Count());
        BotNames.Reset();
        var again = Enumerable.Range(0, 20).Select(i => BotNames.GetName()).ToList();
        Assert.Equal(20, again.Distinct().Count());
        // The names drawn after the second reset must all be among the first 30.
        Assert.Subset(new HashSet<string>(names), new HashSet<string>(again));
    }

    // One card per id, rarities from AvailableRare, total power as near the wanted one as single changes allow.
    [Theory]
    [InlineData(0f)]
    [InlineData(900f)]
    [InlineData(100000f)]
    public void DeckPowerComesClose(float power)
    {
        Battle.Start();
        // One id for each card type, given in the same order as the expected types below.
        int[] ids = { 3, 5, 7, 10, 14 };
        List<Card> cards = DuelistCards.GenerateCards(power, ids);
        Assert.Equal(ids, cards.Select(c => c.ID));
        Assert.Equal(new[] { CardBase.CardType.Chassis, CardBase.CardType.Tower, CardBase.CardType.Weapon, CardBase.CardType.ActionWeapon, CardBase.CardType.Passive },
            cards.Select(c => c.CardBase.Type));
        Assert.All(cards, c => Assert.Contains(c.Rare, c.CardBase.AvailableRare));
        int total = cards.Sum(c => c.Power);
        // Distance from the wanted power, used as the bar that no single-card change may beat.
        float best = Mathf.Abs(total - power);
        foreach (Card c in cards)
        {
            // Keeps the other four cards fixed and tries every rarity and level of this card
            // alone; none may come closer to the wanted power than the generated deck, within
            // 0.01.
            int other = total - c.Power;
            foreach (var r in c.CardBase.AvailableRare)
                for (int l = 1; l <= Card.MaxLevel; l++)
                {
                    var test = new Card { ID = c.ID, Rare = r, Level = l };
                    Assert.True(Mathf.Abs(other + test.Power - power) >= best - 0.01f);
                }
        }
        // At power 0 every card stays at level 1; 100000 is above any reachable total, so every
        // card goes to MaxLevel; at 900 the total must fall between 855 and 945.
        if (power == 0)
            Assert.All(cards, c => Assert.Equal(1, c.Level));
        if (power > 50000)
            Assert.All(cards, c => Assert.Equal(Card.MaxLevel, c.Level));
        else if (power > 0)
            Assert.InRange(total, power * 0.95f, power * 1.05f);
    }

    // Bot strength follows the player's kills and wins, so a stronger record meets bots with more card power.
    [Fact]
    public void StrongerPlayersMeetStrongerBots()
    {
        // Both starts read the profile before the seeded engine reset, so the bots draw the same cards.
        Battle.Start(setup: () => { });
        // Names and health are taken together so that the two runs can be compared bot by bot.
        var weak = Bots.Select(t => (t.TankController.Name, t.TankController.Health)).ToList();
        Battle.Start(setup: () =>
        {
            PlayerStatistics.Add(PlayerStatistics.ParamType.Kill, 10);
            PlayerStatistics.Add(PlayerStatistics.ParamType.GameWon, 10);
        });
        var strong = Bots.Select(t => (t.TankController.Name, t.TankController.Health)).ToList();
        // Same seed, same names in the same order, so index i refers to the same bot in both runs.
        Assert.Equal(weak.Select(b => b.Name), strong.Select(b => b.Name));
        for (int i = 0; i < weak.Count; i++)
            Assert.True(strong[i].Health > weak[i].Health, weak[i] + " vs " + strong[i]);
    }

    // A bot drives toward an enemy its team sees, comes into range and damages it.
    [Fact]
    public void DuelistClosesInAndDamagesVisibleEnemy()
    {
        Battle.Start();
        TankObject bot = Battle.Team(1)[0];
        Battle.Hold(bot);
        // Hold disabled the duelist and cleared its control, so it is initialised again with skill
        // 1 and then re-enabled.
        bot.GetComponent<TankDuelist>().Init(bot, Object.FindObjectOfType<MapInfo>().Navigation, 1);
        bot.GetComponent<TankDuelist>().enabled = true;
        Battle.Put(Battle.Player, 0, -25);
        Battle.Put(bot, 0, 25, 180);
        // 50 units apart at the start, with the bot at z 25 facing the player.
        float start = (bot.transform.position - Battle.Player.transform.position).magnitude;
        Battle.Wait(3);
        Assert.Same(Battle.Player.TankController, bot.GetComponent<TankDuelist>().Target);
        Assert.True((bot.transform.position - Battle.Player.transform.position).magnitude < start - 5);
        Battle.Wait(12);
        Assert.True(GameInfo.DamageTaken[Battle.Player.TankController] > 0);
        Assert.True(GameInfo.DamageDone[bot.TankController] > 0);
        Assert.True((bot.transform.position - Battle.Player.transform.position).magnitude < bot.Weapon.Range);

        // Around a target both rings give points, even where the big ring has more in range.
        StaticNavigation nav = Object.FindObjectOfType<MapInfo>().Navigation;
        // Ten calls with the same arguments; at least one result must be a point of the small
        // ring.
        var round = Enumerable.Range(0, 10).Select(i => nav.GetRound(Vector3.zero, 0, 17, Vector3.forward)).ToList();
        Assert.Contains(round, p => nav.RoundSmall.Points.Contains(p));
    }

    // Builds a lone bot with shield, mine and heal-spot cards facing the player.
    static TankObject ActionBot(out TankDuelist duelist, float skill = 1)
    {
        Battle.Start();
        Battle.Hold();
        // Rare cards with ids 0, 1 and 2, plus 10, 11 and 12, which are the shield, mine and
        // heal-spot cards that EquipActions gives the player.
        var cards = new[] { 0, 1, 2, 10, 11, 12 }.Select(id => new Card { ID = id, Rare = CardBase.CardRare.Rare }).ToList();
        TankObject bot = TankConstructor.GetTank("ActionBot", cards);
        bot.TankController.SetTeam(1);
        bot.TankController.SetName("ActionBot");
        bot.TankRenderer.Init(1);
        GameInfo.AddTank(bot);
        bot.TankController.Place(new Vector3(0, 0, 0), Vector3.zero);
        bot.TankController.Init();
        duelist = bot.gameObject.AddComponent<TankDuelist>();
        duelist.Init(bot, Object.FindObjectOfType<MapInfo>().Navigation, skill);
        // The player waits 30 units from the bot, on the negative z side.
        Battle.Put(Battle.Player, 0, -30);
        return bot;
    }

    [Fact]
    public void DuelistRaisesShieldWhenHit()
    {
        TankObject bot = ActionBot(out _);
        Battle.Wait(1);
        Assert.Null(Object.FindObjectOfType<ShieldObject>());
        // Only a hit from the player raises the shield; a second without any hit leaves none.
        bot.TankController.Hit(10, Battle.Player.TankController);
        Battle.Wait(0.5f);
        Assert.NotNull(Object.FindObjectOfType<ShieldObject>());
        Assert.Null(Object.FindObjectOfType<HealSpotObject>());
    }

    [Fact]
    public void DuelistDropsHealSpotWhenHurt()
    {
        TankObject bot = ActionBot(out _);
        // A hit with no source that takes 60% of health drops a heal spot but raises no shield.
        bot.TankController.Hit(bot.TankController.Health * 0.6f, null);
        Battle.Wait(0.5f);
        Assert.NotNull(Object.FindObjectOfType<HealSpotObject>());
        Assert.Null(Object.FindObjectOfType<ShieldObject>());
    }

    [Fact]
    public void DuelistDropsMineWhenChased()
    {
        TankObject bot = ActionBot(out _);
        // The bot faces +z with the player 10 units behind it, so it is being chased.
        Battle.Put(bot, 0, 20, 0);
        Battle.Put(Battle.Player, 0, 10);
        Battle.Wait(0.5f);
        Assert.NotNull(Object.FindObjectOfType<MineObject>());
    }

    // A dead bot stops: it does not move, target or shoot.
    [Fact]
    public void DuelistRestsWhileDead()
    {
        TankObject bot = ActionBot(out TankDuelist duelist);
        Battle.Put(Battle.Player, 0, -15);
        Battle.Wait(1);
        Assert.NotNull(duelist.Target);
        bot.TankController.Hit(100000, null);
        // The counters are read after a short wait, once death has taken effect, so only later
        // shots or moves would fail the test.
        Battle.Wait(0.1f);
        int shots = GameInfo.Shots[bot.TankController];
        Vector3 at = bot.transform.position;
        Battle.Wait(3);
        Assert.Null(duelist.Target);
        Assert.Equal(shots, GameInfo.Shots[bot.TankController]);
        Assert.Equal(at, bot.transform.position);
    }

    // The target is the nearest enemy the bot's team sees; a hidden one is skipped.
    [Fact]
    public void DuelistTargetsNearestVisibleEnemy()
    {
        TankObject bot = ActionBot(out TankDuelist duelist);
        TankObject ally = Battle.Team(0)[1];
        // The player at z 2 sits in the hiding zone and is skipped for the ally about 33.5 units
        // away; at z 10 the player is seen and is the nearer enemy.
        Battle.Put(bot, 0, 20, 180);
        Battle.Put(Battle.Player, 0, 2);
        Battle.Put(ally, 15, -10);
        Battle.Wait(1.5f);
        Assert.Same(ally.TankController, duelist.Target);
        Battle.Put(Battle.Player, 0, 10);
        Battle.Wait(1.5f);
        Assert.Same(Battle.Player.TankController, duelist.Target);
    }

    // Skill sets the aim: a skilled bot hits a still target with every shot, an unskilled one misses some.
    [Theory]
    [InlineData(1f, true)]
    [InlineData(0f, false)]
    public void SkillSetsAim(float skill, bool allHit)
    {
        TankObject bot = ActionBot(out _, skill);
        int hits = 0;
        // Counts only the hits on the player that come from this bot.
        Battle.Player.TankController.OnHit.AddListener((who, from, damage) => { if (from == bot.TankController) hits++; });
        Battle.Wait(12);
        int shots = GameInfo.Shots[bot.TankController];
        Assert.True(shots >= 5, "shots " + shots);
        // A skilled bot may leave one shot unlanded; an unskilled one must miss at least two.
        if (allHit)
            Assert.InRange(hits, shots - 1, shots);
        else
            Assert.True(hits < shots - 1, hits + " of " + shots);
    }
}
