/*
 * Drives the hangar scene through Host.Run text commands (tap, drag, key, wait, screen, world) and
 * checks both the printed screen and the player data behind it. Open resets to a fresh profile,
 * sets UNITY_SEED, starts the Hangar scene and waits a second. The helpers add cards, find
 * equipment tiles by their pool names, build a note popup's text line, drag a tile to a slot's x
 * position and create a timed case with a chosen wait. The screen dump lists lines such as "text
 * path: value", "button path interactable=…" and "toggle path isOn=…", and the assertions match
 * against those strings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Data;
using Default.Utils;
using Dordevel;
using Dordevel.UI;
using Game.Tank;
using Hangar;
using Hangar.CardInfo;
using Hangar.CasePanel;
using Hangar.Equipment;
using PlayerInfo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using CardTile = Hangar.Equipment.CardObject;

/// <summary>J5-J11: the hangar screens driven through the runner's commands, and the rules they rest on.</summary>
public class HangarTests
{
    /// <summary>
    /// Path prefix of the equipment list's tiles. The tiles under it are named Card0, Card1 and so
    /// on.
    /// </summary>
    const string Content = "EquipmentWindow/CardsScroll/Viewport/Content/";

    /// <summary>A fresh profile in the hangar, its first level already recorded by LevelUp.</summary>
    static void Open()
    {
        Profile.Fresh();
        // The seed variable is set before Host.Start, so the scene starts with it already in
        // place.
        Environment.SetEnvironmentVariable("UNITY_SEED", "4");
        Host.Start("Hangar");
        Host.Run("wait 1");
    }

    /// <summary>
    /// Builds a level-1 card with the given ID and rarity, adds it to the player's cards and
    /// optionally equips it. The same object is returned, so tests can compare it by reference with
    /// the Equipped and Cards lists; DataTests uses it too.
    /// </summary>
    internal static Card Add(int id, CardBase.CardRare rare = CardBase.CardRare.Common, bool equip = false)
    {
        var card = new Card { ID = id, Rare = rare };
        PlayerCards.AddCard(card);
        if (equip) PlayerCards.EquipCard(card);
        return card;
    }

    /// <summary>
    /// Lists the equipped action cards in Equipped order, which is the slot order the drag tests
    /// check.
    /// </summary>
    static Card[] Actions() => PlayerCards.Equipped.Where(c => c.CardBase.Type >= CardBase.CardType.ActionWeapon).ToArray();

    static string Screen() => Host.Run("screen");

    /// <summary>
    /// The text line the note popup prints for a key, taken through s() and upper-cased.
    /// </summary>
    static string Note(string key) => "text NotePopup/Field/Message: " + key.s().ToUpper();

    /// <summary>The shown equipment tiles in list order (pool order Card0, Card1, ...).</summary>
    static CardTile[] Tiles() => UnityEngine.Object.FindObjectsOfType<CardTile>().Where(t => t.name.StartsWith("Card"))
        .OrderBy(t => int.Parse(t.name.Substring(4).Replace("(Clone)", ""))).ToArray();

    /// <summary>
    /// Full path of the tile showing this exact card object. First throws if no shown tile holds
    /// it.
    /// </summary>
    static string Tile(Card card) => Content + Tiles().First(t => t.Card == card).name;

    /// <summary>
    /// The window gets 1.5 s to open, and a tab switch gets 0.2 s.
    /// </summary>
    static void OpenEquipment(string tab = null)
    {
        Host.Run("tap EquipmentButton", "wait 1.5");
        if (tab != null) Host.Run("tap " + tab, "wait 0.2");
    }

    /// <summary>Drags a tile along the card row (y 730) to x; the slots lie on that row at 1290, 1520 and 1750.</summary>
    static void DragTo(Card card, float x) => Host.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} 150 730 {1} 730", Tile(card), x));

    /// <summary>
    /// Adds case 0, takes the newest row and sets it to open secondsLeft from now; a negative value
    /// makes it ready at once. CaseBoost runs after the OpenAt change, the same order DataTests
    /// uses before opening.
    /// </summary>
    static PlayerCases.CaseRow Case(double secondsLeft)
    {
        PlayerCases.AddCase(0);
        var row = PlayerCases.GetCase(PlayerCases.CaseCount - 1);
        row.OpenAt = SynchronizedTime.Time.AddSeconds(secondsLeft);
        PlayerCases.CaseBoost(row);
        return row;
    }

    [Fact]
    public void J5_HangarShowsBarsTankAndMainScreen_BattleStarts()
    {
        Open();
        var screen = Screen();
        // A fresh profile shows level 1 with 0/100 experience, the saved name, the tank power, 250
        // money, 10 premium, an empty first case slot and an active equipment button.
        Assert.Contains("text HangarUI/MainScreen/PlayerBar/Level: 1", screen);
        Assert.Contains("text HangarUI/MainScreen/PlayerBar/Experience: 0/100", screen);
        Assert.Contains("text HangarUI/MainScreen/PlayerBar/Name: " + PlayerStatistics.Name, screen);
        Assert.Contains("text HangarUI/TankPower/Power: " + PlayerCards.Power, screen);
        Assert.Contains("text HangarUI/MoneyBar/Money/Count: 250", screen);
        Assert.Contains("text HangarUI/MoneyBar/Premium/Count: 10", screen);
        Assert.Contains("text HangarUI/MainScreen/CasePanel/Slots/Slot0/Empty: EMPTY", screen);
        Assert.Contains("button HangarUI/MainScreen/EquipmentButton interactable=True", screen);
        // The world dump lists object paths. Each equipped part's model must appear as a path
        // segment, and which model to look for depends on whether the card is a chassis, tower or
        // weapon.
        var world = Host.Run("world");
        foreach (var c in PlayerCards.Equipped)
        {
            var b = c.CardBase;
            string part = b is ChassisCardBase ch ? ch.ChassisObject.name : b is TowerCardBase t ? t.TowerObject.name : ((WeaponCardBase)b).WeaponObject.name;
            Assert.Contains("/" + part + "/", world);
        }
        Assert.Equal(3, PlayerCards.Equipped.Count);
        // Tapping the battle button loads FirstLevel within the 2 s wait.
        Host.Run("tap BattleButton", "wait 2");
        Assert.Equal("FirstLevel", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J6_CameraDragOrbitsWithinPitchLimitsAndViewsGlide()
    {
        Open();
        // The camera hangs from an orbit point, and the main view puts that point at (1, 1, 0).
        var point = UnityEngine.Object.FindObjectOfType<Camera>().transform.parent;
        Host.Run("wait 1");
        Assert.True((point.localPosition - new Vector3(1, 1, 0)).magnitude < 0.01f);
        float yaw = point.localEulerAngles.y;
        // This long diagonal drag ends with the pitch held at its 20° limit and the yaw turned by
        // more than 30°.
        Host.Run("drag HangarCamera 400 600 1400 300");
        var angles = point.localEulerAngles.NormolizedAngle();
        Assert.Equal(20f, angles.x, 2);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, point.localEulerAngles.y)) > 30);
        // After release the spin eases back to a steady turn.
        yaw = point.localEulerAngles.y;
        // After 5 s of settling, one more second turns the view by an amount that rounds to 2° at
        // zero decimals, so anything from 1.5° to just under 2.5°.
        Host.Run("wait 5");
        float before = point.localEulerAngles.y;
        Host.Run("wait 1");
        Assert.NotEqual(yaw, before);
        Assert.Equal(2f, Mathf.Abs(Mathf.DeltaAngle(before, point.localEulerAngles.y)), 0);
        // The equipment view moves the orbit point to (2, 1, 0).
        OpenEquipment();
        Assert.True((point.localPosition - new Vector3(2, 1, 0)).magnitude < 0.01f);
    }

    [Fact]
    public void J7_EquipmentTabsSelectAndDrops()
    {
        Open();
        // The setup has two equipped action cards (shield, mine), two spare ones (heal, armor), a
        // Rare chassis and two towers, added Epic first and then Rare.
        var heavy = Add(3, CardBase.CardRare.Rare);
        var shield = Add(10, equip: true);
        var mine = Add(11, equip: true);
        var heal = Add(12, CardBase.CardRare.Rare);
        var armor = Add(13);
        var towers = new[] { Add(6, CardBase.CardRare.Epic), Add(5, CardBase.CardRare.Rare) };
        OpenEquipment();
        var screen = Screen();
        Assert.Contains("toggle EquipmentWindow/Tabs/Chassis isOn=True", screen);
        // The chassis tab opens first, and the Rare chassis is in the first tile.
        Assert.Contains("text " + Content + "Card0/Power: " + heavy.Power, screen);
        int power = PlayerCards.Power;
        // Selecting it equips it, swaps the tank model and changes the power shown in the bar.
        Host.Run("tap " + Content + "Card0/SelectButton");
        Assert.Contains(heavy, PlayerCards.Equipped);
        Assert.Contains("/" + ((ChassisCardBase)heavy.CardBase).ChassisObject.name + "/", Host.Run("world"));
        screen = Screen();
        Assert.Contains("text HangarUI/TankPower/Power: " + PlayerCards.Power, screen);
        Assert.NotEqual(power, PlayerCards.Power);
        Assert.Contains("text " + Content + "Card0/Equipped: EQUIPPED", screen);

        // The tower tab stands in list order, the equipped tower on top, whatever order the chassis tab left.
        Host.Run("tap Tower", "wait 0.2");
        // Shown tiles are read in sibling order. The equipped tower comes first, then the two
        // added towers in the order they were added.
        var shown = Tiles().Where(t => t.gameObject.activeSelf).OrderBy(t => t.transform.GetSiblingIndex());
        Assert.Equal(PlayerCards.Equipped.Where(c => c.CardBase.Type == CardBase.CardType.Tower).Concat(towers), shown.Select(t => t.Card));

        // The action tab shows all four action cards, and the chassis toggle turns off.
        screen = Host.Run("tap Action", "screen");
        Assert.Contains("toggle EquipmentWindow/Tabs/Action isOn=True", screen);
        Assert.Contains("toggle EquipmentWindow/Tabs/Chassis isOn=False", screen);
        Assert.Equal(4, Tiles().Count(t => t.gameObject.activeSelf));
        // Onto the occupied second slot: the mine there is swapped out.
        DragTo(heal, 1520);
        Assert.Equal(new[] { shield, heal }, Actions());
        // Elsewhere: the first free slot.
        DragTo(armor, 1100);
        Assert.Equal(new[] { shield, heal, armor }, Actions());
        Assert.Contains("text HangarUI/TankPower/Power: " + PlayerCards.Power, Screen());
        // Mine stays out: the armor drop filled the free third slot instead of bringing it back.
        Assert.DoesNotContain(mine, PlayerCards.Equipped);
    }

    [Fact]
    public void J8_CardInfoUpgradeTakeOffAndSell()
    {
        Open();
        var heavy = Add(3, CardBase.CardRare.Rare);
        var fast = Add(4, CardBase.CardRare.Epic);
        OpenEquipment();
        // Tapping a tile opens the info popup. It shows the upper-cased name, "value > next value"
        // for the first parameter and the upgrade price for level 1.
        Host.Run("tap " + Tile(heavy), "wait 0.3");
        var screen = Screen();
        Assert.Contains("text CardInfoPopup/Name: " + heavy.CardBase.Name.s().ToUpper(), screen);
        var info = heavy.ValuesInfo[0];
        Assert.Contains("text CardInfoPopup/Params/Param0/Value: " + info.Value + " > " + info.NextLevelValue, screen);
        Assert.Contains("text CardInfoPopup/UpgradeButton/Price: " + CardList.GetUpgradePrice(1), screen);

        // With 1000 money one upgrade raises the level to 2 and takes GetUpgradePrice(1) from the
        // balance.
        Money.Set(Money.Param.Money, 1000);
        Host.Run("tap UpgradeButton");
        Assert.Equal(2, heavy.Level);
        Assert.Equal(1000 - CardList.GetUpgradePrice(1), Money.Get(Money.Param.Money));
        Assert.Contains("text CardInfoPopup/Card/Level: 2", Screen());
        // At 0 money the upgrade shows the no-money note and the level stays at 2.
        Money.Set(Money.Param.Money, 0);
        Assert.Contains(Note("no_money"), Host.Run("tap UpgradeButton", "screen"));
        Assert.Equal(2, heavy.Level);

        // Once the chassis is equipped, both taking it off and selling it show error notes, and
        // the card is kept.
        Host.Run("tap CardInfoPopup/SelectButton", "wait 0.3");
        Assert.Contains(heavy, PlayerCards.Equipped);
        Assert.Contains(Note("putoff_error"), Host.Run("tap TakeOffButton", "screen"));
        Assert.Contains(Note("sell_error"), Host.Run("wait 0.3", "tap CardInfoPopup/SellButton", "screen"));
        Assert.Contains(heavy, PlayerCards.Cards);

        // Escape closes the popup before the other card's tile is tapped. Money was 0, so selling
        // the Epic card brought 300, where a Common level-1 card brings 100 in DataTests. The
        // popup also leaves the screen stack.
        Host.Run("key Escape", "wait 0.3", "tap " + Tile(fast), "wait 0.3");
        Host.Run("tap CardInfoPopup/SellButton", "wait 0.3");
        Assert.DoesNotContain(fast, PlayerCards.Cards);
        Assert.Equal(300, Money.Get(Money.Param.Money));
        Assert.DoesNotContain(ScreenController.Stack, s => s is CardInfoPopup);
    }

    [Fact]
    public void J8_UpgradedEquippedCardStaysEquippedAfterRestart()
    {
        Open();
        var heavy = Add(3, CardBase.CardRare.Rare, equip: true);
        Money.Set(Money.Param.Money, 1000);
        OpenEquipment();
        // The upgrade is followed by Restart, which reads from the prefs file. The equipped card
        // must come back at level 2, so the upgrade has to reach the save.
        Host.Run("tap " + Tile(heavy), "wait 0.3", "tap UpgradeButton");
        Profile.Restart();
        Assert.Contains(PlayerCards.Equipped, c => c.ID == 3 && c.Level == 2);
    }

    [Fact]
    public void J9_CasesBoostOpenSellAndSkip()
    {
        Open();
        // Owning every ID as Legendary makes any reward card show as a duplicate.
        for (int id = 0; id <= 16; id++) Add(id, CardBase.CardRare.Legendary);
        // Tapping an empty slot shows the empty-slot note.
        Assert.Contains(Note("empty_slot_note"), Host.Run("tap Slot0", "screen"));
        PlayerCases.AddCase(0);
        var screen = Host.Run("wait 0.3", "screen");
        // Case 0 waits 3 hours; 0.3 s later the timer reads 02:59.
        Assert.Contains("Slot0/Shadow/Timer/Hours: 02", screen);
        Assert.Contains("Slot0/Shadow/Timer/Minutes: 59", screen);
        Assert.Contains("text HangarUI/MainScreen/CasePanel/Slots/Slot0/Shadow/SpeedUp: SPEED UP", screen);

        Host.Run("tap Slot0", "wait 0.3");
        // The boost costs 15 premium, one per 720 s of wait rounded up (10799.7 s / 720 → 15).
        // With only 10 premium the no-crystal note appears and the balance stays the same.
        Assert.Contains("text CaseBoost/MoneyBoost/Price/Value: 15", Screen());
        Assert.Contains(Note("no_crystal"), Host.Run("tap MoneyBoost", "screen"));
        Assert.Equal(10, Money.Get(Money.Param.PremiumMoney));
        // The ad cuts an hour, which leaves about 7199.7 s. The price falls to 10 and the hours
        // show 01.
        Host.Run("wait 0.3", "tap AdBoost", "wait 0.3");
        Assert.Contains("text CaseBoost/MoneyBoost/Price/Value: 10", Screen());
        Assert.Contains("Slot0/Shadow/Timer/Hours: 01", Screen());

        int money = Money.Get(Money.Param.Money);
        int cards = PlayerCards.Cards.Count;
        // Paying 10 premium uses the whole balance and opens the case at once, emptying the slots.
        Host.Run("tap MoneyBoost", "wait 0.1");
        Assert.Equal(0, Money.Get(Money.Param.PremiumMoney));
        Assert.Equal(0, PlayerCases.CaseCount);
        screen = Screen();
        // The open screen marks the first card as a duplicate, lists the money actually gained and
        // offers Skip. Tapping Skip removes that button.
        Assert.Contains("text CaseOpen/Cards/Card0/Duplicate: DUPLICATE", screen);
        Assert.Contains("text CaseOpen/Money/Price0/Value: " + (Money.Get(Money.Param.Money) - money), screen);
        Assert.Contains("button CaseOpen/SkipButton", screen);
        Assert.DoesNotContain("button CaseOpen/SkipButton", Host.Run("tap SkipButton", "screen"));

        // The reward cards are the ones appended after the earlier count. Selling them all adds
        // the sum of their sell prices and removes the sell button.
        var reward = PlayerCards.Cards.Skip(cards).ToList();
        money = Money.Get(Money.Param.Money);
        Host.Run("tap CaseOpen/SellButton", "wait 3");
        Assert.Equal(money + reward.Sum(PlayerCards.GetSellPrice), Money.Get(Money.Param.Money));
        Assert.DoesNotContain("button CaseOpen/SellButton", Screen());
        Host.Run("tap CaseOpen/CloseButton", "wait 0.3");

        // A ready case opens at once.
        Case(-1);
        // A case already due shows OPEN, and tapping it goes straight to the open screen.
        Assert.Contains("Slot0/Shadow/Open: OPEN", Host.Run("wait 0.3", "screen"));
        Assert.Contains("text CaseOpen/Cards/Card0/Power", Host.Run("tap Slot0", "wait 0.3", "screen"));
    }

    [Fact]
    public void J10_LevelUpGrantsAndOpensCaseOne()
    {
        Open();
        int cards = PlayerCards.Cards.Count;
        // 100 experience lifts the player to level 2. Reloading the hangar brings up the level-up
        // window.
        Money.Add(Money.Param.Experience, 100);
        SceneManager.LoadScene("Hangar");
        var screen = Host.Run("wait 1", "screen");
        Assert.Contains("text LevelUp/Window/Level: 2", screen);
        Assert.Contains("text HangarUI/MainScreen/PlayerBar/Level: 2", screen);
        // While the window is still up, the new cards are already in the profile and no instant
        // case is waiting.
        Assert.True(PlayerCards.Cards.Count > cards);
        Assert.Equal(0, PlayerCases.InstantCaseCount);
        // Closing the window leads to the case-open screen, with cards and at least two money
        // lines.
        screen = Host.Run("tap LevelUp/Window/CloseButton", "wait 3", "screen");
        Assert.DoesNotContain("LevelUp/Window", screen);
        Assert.Contains("text CaseOpen/Cards/Card0/Power", screen);
        Assert.Contains("text CaseOpen/Money/Price1/Value", screen);
    }

    [Fact]
    public void J11_ShopButtonsAndTankPowerShowNotes()
    {
        Open();
        // The money shop button prints "money_shop_click" in the output and shows the
        // not-available note. The premium button prints "crystal_shop_click", and tapping the tank
        // power shows its own note.
        var output = Host.Run("tap MoneyPlus", "screen");
        Assert.Contains("money_shop_click", output);
        Assert.Contains(Note("not_avaible_in_version"), output);
        Assert.Contains("crystal_shop_click", Host.Run("wait 0.3", "tap PremiumPlus"));
        Assert.Contains(Note("this_id_power"), Host.Run("wait 0.3", "tap TankPower", "screen"));
    }

    [Fact]
    public void ScreenStackAndBack()
    {
        Open();
        var main = UnityEngine.Object.FindObjectOfType<MainScreen>();
        // At first only the main screen is on the stack. Showing the equipment window and then the
        // card popup pushes both, hides the main screen and leaves both new screens active.
        // MoneyBar is not kept on the stack.
        Assert.Equal(new AbstractScreen[] { main }, ScreenController.Stack);
        var equipment = ScreenController.Show<EquipmentWindow>();
        var popup = ScreenController.Show<CardInfoPopup>(new object[] { PlayerCards.Cards[0] });
        Assert.Equal(new AbstractScreen[] { main, equipment, popup }, ScreenController.Stack);
        Assert.False(main.gameObject.activeSelf);
        Assert.True(equipment.gameObject.activeSelf && popup.gameObject.activeSelf);
        Assert.DoesNotContain(ScreenController.Stack, s => s is MoneyBar);
        // A popup that refuses its arguments stays out of the stack.
        ScreenController.Show<CaseOpen>();
        Assert.Equal(3, ScreenController.Stack.Count);

        // Escape closes only the top screen.
        Host.Run("key Escape");
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(equipment.gameObject.activeSelf);
        // Showing a screen again closes what lies above it; the main screen comes back on Escape.
        ScreenController.Show<CardInfoPopup>(new object[] { PlayerCards.Cards[0] });
        ScreenController.Show<EquipmentWindow>();
        Assert.False(popup.gameObject.activeSelf);
        Host.Run("key Escape");
        Assert.True(main.gameObject.activeSelf);
        Assert.False(equipment.gameObject.activeSelf);
        // Escape with only the main screen left keeps it shown, and the stack keeps its single
        // entry.
        Host.Run("key Escape");
        Assert.True(main.gameObject.activeSelf);
        Assert.Single(ScreenController.Stack);
    }

    [Theory]
    [InlineData(EquipmentWindow.SortType.Power)]
    [InlineData(EquipmentWindow.SortType.Rare)]
    [InlineData(EquipmentWindow.SortType.Level)]
    public void CardSortOrders(EquipmentWindow.SortType sort)
    {
        Open();
        // Chassis cards of mixed rarity and level, added alongside the default chassis 0, give
        // every sort key values that differ.
        Add(3, CardBase.CardRare.Rare);
        Add(4, CardBase.CardRare.Epic).Level = 3;
        Add(0, CardBase.CardRare.Legendary);
        Add(3, CardBase.CardRare.Common).Level = 9;
        OpenEquipment();
        var window = UnityEngine.Object.FindObjectOfType<EquipmentWindow>();
        // sortType is private and set by name. If the field is renamed, GetField returns null and
        // this line throws.
        typeof(EquipmentWindow).GetField("sortType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, sort);
        // ShowType redraws the chassis tab with the new sort. Every chassis the player owns must
        // be shown.
        window.ShowType(CardBase.CardType.Chassis);
        var shown = Tiles().Where(t => t.gameObject.activeSelf).Select(t => t.Card).ToList();
        Assert.Equal(PlayerCards.Cards.Count(c => c.CardBase.Type == CardBase.CardType.Chassis), shown.Count);
        // Each sort must give a non-increasing key down the list: power, level, or rarity as its
        // enum number.
        Func<Card, long> key = sort == EquipmentWindow.SortType.Power ? c => c.Power
            : sort == EquipmentWindow.SortType.Level ? c => c.Level : c => (long)c.Rare;
        for (int i = 1; i < shown.Count; i++) Assert.True(key(shown[i - 1]) >= key(shown[i]));
    }

    [Fact]
    public void DropOnTheListCancels_PartsEquipAnywhere()
    {
        Open();
        var shield = Add(10);
        var heavy = Add(3, CardBase.CardRare.Rare);
        OpenEquipment("Action");
        // Dropping over the list at x 500 equips nothing, and the tile goes back under Content.
        DragTo(shield, 500);
        Assert.DoesNotContain(shield, PlayerCards.Equipped);
        Assert.Equal("Content", Tiles().First(t => t.Card == shield).transform.parent.name);
        // Dropping on the second slot equips the action card. A chassis dropped on the first slot
        // position equips too.
        DragTo(shield, 1520);
        Assert.Contains(shield, PlayerCards.Equipped);
        Host.Run("tap Chassis", "wait 0.2");
        DragTo(heavy, 1290);
        Assert.Contains(heavy, PlayerCards.Equipped);
    }

    [Fact]
    public void BoostPriceIsOnePremiumPer720Seconds()
    {
        Open();
        Case(721);
        // 721 s is just over one 720 s step, so the price rounds up to 2.
        Assert.Contains("text CaseBoost/MoneyBoost/Price/Value: 2", Host.Run("tap Slot0", "wait 0.1", "screen"));
    }

    [Fact]
    public void AdTakesOneHourAndOpensWhenThatEndsTheWait()
    {
        Open();
        // A 2-hour case: the first ad takes exactly one hour off OpenAt and the case stays.
        var row = Case(7200);
        var openAt = row.OpenAt;
        Host.Run("tap Slot0", "wait 0.1", "tap AdBoost", "wait 0.1");
        Assert.Equal(openAt.AddHours(-1), row.OpenAt);
        Assert.Equal(1, PlayerCases.CaseCount);
        // The second ad ends the wait. The case opens, the open screen appears and the boost panel
        // closes.
        Host.Run("tap AdBoost", "wait 0.1");
        Assert.Equal(0, PlayerCases.CaseCount);
        Assert.Contains("text CaseOpen/Cards/Card0/Power", Screen());
        Assert.DoesNotContain("CaseBoost/", Screen());
        // The next running case offers the ad again.
        Host.Run("tap CaseOpen/CloseButton", "wait 0.3");
        // A new case in the same session offers an active ad button again.
        Case(7200);
        Assert.Contains("button CaseBoost/AdBoost interactable=True", Host.Run("tap Slot0", "wait 0.1", "screen"));
    }

    [Fact]
    public void TimerShowsTotalHoursOver24()
    {
        Open();
        // 30 h 5 min 30 s shows 30 in the hours, with no wrap at 24. After 0.1 s the minutes still
        // read 05.
        Case(30 * 3600 + 5 * 60 + 30);
        var screen = Host.Run("wait 0.1", "screen");
        Assert.Contains("Slot0/Shadow/Timer/Hours: 30", screen);
        Assert.Contains("Slot0/Shadow/Timer/Minutes: 05", screen);
    }
}
