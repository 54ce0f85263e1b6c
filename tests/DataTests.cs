/*
 * Exercises the data layer in this process: the crypto chain, the SavePrefs store, Money,
 * PlayerLevel, the card table and card values, the player's card rules and cases. Each test begins
 * with Profile.Init, which clears the static state, points saves at a new temp file and opens the
 * hangar so that saves and player data are set up. Profile.Restart saves, forgets everything and
 * reads the file back, which lets a test check what survives a new start. Cards are added through
 * HangarTests.Add, so the two test classes share that helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Default.Utils;
using Dordevel;
using Dordevel.Crypto;
using PlayerInfo;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// The payload holds one of each value kind the serializer must keep by type: int, long, float,
    /// string, byte array, a string array with a null and an empty entry, and an int array. Each
    /// step below has to undo its partner: serialize, encrypt, to hex, from hex, decrypt,
    /// deserialize.
    /// </summary>
    [Fact]
    public void CryptoKeepsTypesThroughBytesAesAndHex()
    {
        var data = new Dictionary<string, object> {
            { "i", 5 }, { "l", 6L }, { "f", 1.5f }, { "s", "text" }, { "b", new byte[] { 1, 2 } },
            { "sa", new[] { "a", null, "" } }, { "ia", new[] { 3, -4 } } };
        byte[] secret = Crypto.Encrypt(Crypto.SerializeToBytes(data));
        var back = Crypto.DeserializeFromBytes<Dictionary<string, object>>(Crypto.Decrypt(Crypto.ConvertFromHex(Crypto.ConvertToHex(secret))));

        // The hard casts fail if a value comes back as another type, for example a long 5 where an
        // int 5 went in. So these lines check the types as well as the values.
        Assert.Equal(5, (int)back["i"]);
        Assert.Equal(6L, (long)back["l"]);
        Assert.Equal(1.5f, (float)back["f"]);
        Assert.Equal("text", (string)back["s"]);
        Assert.Equal(new byte[] { 1, 2 }, (byte[])back["b"]);
        Assert.Equal(new[] { "a", null, "" }, (string[])back["sa"]);
        Assert.Equal(new[] { 3, -4 }, (int[])back["ia"]);
        // Everything after the first 16 bytes of the encrypted output must differ from the plain
        // serialized bytes. This shows that the body is actually transformed.
        Assert.NotEqual(Crypto.SerializeToBytes(data), secret.Skip(16).ToArray());
    }

    [Fact]
    public void SavePrefsRoundTripWithEncryptedKeysVersionsAndDeletes()
    {
        Profile.Init();
        // Only "plain" is written without the encrypted-key flag. The other two keys go through
        // the hashed-key path.
        SavePrefs.SetInt("plain", 7);
        SavePrefs.SetFloat("secret", 2.5f, true);
        SavePrefs.Set("list", new[] { 1, 2 }, true);
        SavePrefs.Save();

        // The store is one hex string in PlayerPrefs under "SavePrefsData". Reading it directly
        // shows that a plain key keeps its name and value. An encrypted key appears only under its
        // SHA256 hash, with a byte-array value.
        var stored = Crypto.DeserializeFromBytes<Dictionary<string, object>>(Crypto.ConvertFromHex(PlayerPrefs.GetString("SavePrefsData")));
        Assert.Equal(7, stored["plain"]);
        Assert.False(stored.ContainsKey("secret"));
        Assert.IsType<byte[]>(stored[Crypto.SHA256("secret")]);

        // Restart reloads from the prefs file, so the version has to come back from it unchanged.
        long version = SavePrefs.Version;
        Profile.Restart();
        Assert.Equal(version, SavePrefs.Version);
        Assert.Equal(7, SavePrefs.GetInt("plain"));
        Assert.Equal(2.5f, SavePrefs.GetFloat("secret", 0, true));
        Assert.Equal(new[] { 1, 2 }, SavePrefs.Get("list", new int[0], true));
        // HasKey looks in the hashed space only when the flag is passed. The same name is
        // therefore absent from the plain space.
        Assert.True(SavePrefs.HasKey("secret", true));
        Assert.False(SavePrefs.HasKey("secret"));

        SavePrefs.DeleteKey("secret", true);
        // Once the key is deleted, GetFloat falls back to the default it is given, here 0.
        Assert.Equal(0f, SavePrefs.GetFloat("secret", 0, true));
        // DeleteAll clears plain and encrypted keys alike and sets Version back to 0.
        SavePrefs.DeleteAll();
        Assert.False(SavePrefs.HasKey("plain"));
        Assert.Equal(0L, SavePrefs.Version);
    }

    [Fact]
    public void MoneyStartsWithDefaultsClampsAtZeroAndNotifies()
    {
        Profile.Init();
        // A fresh profile starts with 250 money, 10 premium and 0 experience.
        Assert.Equal(250, Money.Get(Money.Param.Money));
        Assert.Equal(10, Money.Get(Money.Param.PremiumMoney));
        Assert.Equal(0, Money.Get(Money.Param.Experience));

        var seen = new List<int>();
        UnityEngine.Events.UnityAction<Money.Param, int> listener = (type, value) => seen.Add(value);
        Money.OnParamChanged.AddListener(listener);
        // 250 − 1000 would go negative, so the balance is clamped at 0, and the listener receives
        // 0.
        Money.Add(Money.Param.Money, -1000);
        // With the flag true the price counts against the balance: 10 − 4 = 6.
        Money.Add(new[] { new Price { Type = Money.Param.PremiumMoney, Value = 4 } }, true);
        Money.OnParamChanged.RemoveListener(listener);

        // Exactly two notifications are expected, one per change, each carrying the new value.
        Assert.Equal(new[] { 0, 6 }, seen);
        // A cost of 0 passes against a balance of 0. A cost of 7 premium fails against 6.
        Assert.True(Money.Check(Money.Param.Money, 0));
        Assert.False(Money.Check(new Price { Type = Money.Param.PremiumMoney, Value = 7 }));
    }

    [Theory]
    [InlineData(99, 1, 99)]
    [InlineData(350, 3, 50)]
    public void PlayerLevelFollowsExperienceThresholds(int exp, int level, int current)
    {
        Profile.Init();
        // Setting experience to 1 first puts the level at 1, so each case starts from the same
        // point.
        Money.Set(Money.Param.Experience, 1);
        Assert.Equal(1, PlayerLevel.Level);
        // 99 experience stays at level 1 with all 99 counted in that level. 350 reaches level 3
        // with 50 left over, so getting to level 3 took 300.
        Money.Set(Money.Param.Experience, exp);
        Assert.Equal(level, PlayerLevel.Level);
        Assert.Equal(current, PlayerLevel.CurrentExp);
    }

    [Fact]
    public void CardListOrderAndDefaultCards()
    {
        Profile.Init();
        var types = CardList.GetAllCards().Select(c => c.Type).ToArray();
        // The table holds 17 cards, and each card's ID equals its position, 0 to 16.
        Assert.Equal(Enumerable.Range(0, 17), CardList.GetAllCards().Select(c => c.ID));
        // The kind follows the ID: 0, 3 and 4 are chassis; 1, 5 and 6 towers; 2, 7 and 9 weapons;
        // 10 to 16 are action kinds (the type is ActionWeapon or later).
        Assert.All(new[] { 0, 3, 4 }, i => Assert.Equal(CardBase.CardType.Chassis, types[i]));
        Assert.All(new[] { 1, 5, 6 }, i => Assert.Equal(CardBase.CardType.Tower, types[i]));
        Assert.All(new[] { 2, 7, 9 }, i => Assert.Equal(CardBase.CardType.Weapon, types[i]));
        Assert.All(Enumerable.Range(10, 7), i => Assert.True(types[i] >= CardBase.CardType.ActionWeapon));
        // A fresh profile has one card of each part equipped: IDs 0, 1 and 2.
        Assert.Equal(new[] { 0, 1, 2 }, PlayerCards.Equipped.Select(c => c.ID));
        Assert.Equal("shotgun", CardList.GetCardNames()[7]);
        // An unknown name gives null, and a card with an ID outside the table has no Values.
        Assert.Null(CardList.GetCard("none"));
        Assert.Null(new Card { ID = 99 }.Values);
    }

    [Fact]
    public void CardValuesFollowRarityAndLevelAndRoundTrip()
    {
        Profile.Init();
        var card = new Card { ID = 0 };
        // A Common level-1 card 0 has power 100 and a first value of 600. Its info shows 630 for
        // the next level, 30 more.
        Assert.Equal((1, 100, 600f), (card.Level, card.Power, card.Values[0].Value));
        Assert.Equal(("600", "630"), (card.ValuesInfo[0].Value, card.ValuesInfo[0].NextLevelValue));

        card.Rare = CardBase.CardRare.Epic;
        card.Level = 20;
        Assert.Equal(1755f, card.Values[0].Value);
        // At level 20 there is no next-level text, and the empty string stands for that.
        Assert.Equal("", card.ValuesInfo[0].NextLevelValue);
        // The text form is "ID|rarity|level", with Epic written as 2. The string constructor
        // parses it back, so ID, rarity, level and the power derived from them all match.
        Assert.Equal("0|2|20", card.ToString());
        var copy = new Card(card.ToString());
        Assert.Equal((0, CardBase.CardRare.Epic, 20, card.Power), (copy.ID, copy.Rare, copy.Level, copy.Power));

        // Parts that can't be parsed fall back to ID 0, Common and level 1.
        var bad = new Card("x|9|");
        Assert.Equal((0, CardBase.CardRare.Common, 1), (bad.ID, bad.Rare, bad.Level));
        // Card 15 shows its first value as a percentage.
        Assert.Equal("+5%", new Card { ID = 15 }.ValuesInfo[0].Value);
        // The upgrade prices for levels 1, 5 and 19 are 100, 300 and 1000.
        Assert.Equal(new[] { 100, 300, 1000 }, new[] { 1, 5, 19 }.Select(CardList.GetUpgradePrice));
    }

    [Fact]
    public void CardEquipTakeOffSellAndDuplicateRules()
    {
        Profile.Init();
        Card chassis = HangarTests.Add(3, CardBase.CardRare.Rare);
        // Equipping the Rare chassis replaces the current one, so exactly one chassis stays
        // equipped. Pulling off that equipped chassis is refused.
        Assert.True(PlayerCards.EquipCard(chassis));
        Assert.Single(PlayerCards.Equipped, c => c.CardBase.Type == CardBase.CardType.Chassis);
        Assert.False(PlayerCards.PullOffCard(chassis));

        // Four action cards are equipped in turn, but only the last three stay. The first one
        // added (ID 10) is pushed out of the slots.
        var extras = new[] { 10, 11, 13, 14 }.Select(id => HangarTests.Add(id, equip: true)).ToArray();
        Assert.Equal(extras.Skip(1), PlayerCards.Equipped.Where(c => c.CardBase.Type >= CardBase.CardType.ActionWeapon));
        // Unlike a chassis, an action card can be pulled off.
        Assert.True(PlayerCards.PullOffCard(extras[1]));
        // An equipped action card is not equipped twice.
        Assert.False(PlayerCards.EquipCard(extras[3]));
        Assert.Equal(extras.Skip(2), PlayerCards.Equipped.Where(c => c.CardBase.Type >= CardBase.CardType.ActionWeapon));
        // Card 12 was never added to the player's cards, so equipping it is refused.
        Assert.False(PlayerCards.EquipCard(new Card { ID = 12 }));

        int money = Money.Get(Money.Param.Money);
        // Selling an equipped card does nothing. The default chassis 0 is no longer equipped, so
        // it sells; a Common level-1 card brings 100.
        PlayerCards.SellCard(chassis);
        Assert.Contains(chassis, PlayerCards.Cards);
        PlayerCards.SellCard(PlayerCards.Cards.First(c => c.ID == 0));
        Assert.Equal(money + 100, Money.Get(Money.Param.Money));
        Assert.DoesNotContain(PlayerCards.Cards, c => c.ID == 0);

        // With an Epic and a Common copy of card 9, only the Common copy counts as a duplicate.
        PlayerCards.AddCard(9, CardBase.CardRare.Epic);
        PlayerCards.AddCard(9, CardBase.CardRare.Common);
        Assert.False(PlayerCards.IsDuplicate(PlayerCards.Cards.First(c => c.ID == 9 && c.Rare == CardBase.CardRare.Epic)));
        Assert.True(PlayerCards.IsDuplicate(PlayerCards.Cards.First(c => c.ID == 9 && c.Rare == CardBase.CardRare.Common)));
    }

    [Fact]
    public void CasesAddLimitOpenLootBoostAndReload()
    {
        Profile.Init();
        // Case 1 goes into the instant queue. Opening it pays 100–200 money and 1–3 premium,
        // includes at least one Rare card, adds every reward card to the player's cards and
        // empties the queue.
        Assert.True(PlayerCases.AddCase(1));
        var reward = PlayerCases.OpenInstantCase(PlayerCases.GetInstantCase(0));
        Assert.InRange(reward.Money.Single(m => m.Type == Money.Param.Money).Value, 100, 200);
        Assert.InRange(reward.Money.Single(m => m.Type == Money.Param.PremiumMoney).Value, 1, 3);
        Assert.Contains(reward.Cards, c => c.Rare == CardBase.CardRare.Rare);
        Assert.All(reward.Cards, c => Assert.Contains(c, PlayerCards.Cards));
        Assert.Equal(0, PlayerCases.InstantCaseCount);

        // Cases can be added by name as well as by ID. The named case plus three of case 0 fill
        // four timed slots, so a fifth is refused, as is an unknown ID.
        Assert.True(PlayerCases.AddCase("case_battle"));
        for (int i = 0; i < 3; i++) Assert.True(PlayerCases.AddCase(0));
        Assert.False(PlayerCases.AddCase(0));
        Assert.False(PlayerCases.AddCase(99));

        var row = PlayerCases.GetCase(0);
        // The first case is still waiting, so OpenCase returns null instead of a reward.
        Assert.Null(PlayerCases.OpenCase(row));
        // OpenAt is moved to now before CaseBoost is called; after that the case opens. Its reward
        // is 50–100 money with a Common card, and the slot count drops from 4 to 3.
        row.OpenAt = SynchronizedTime.Time;
        PlayerCases.CaseBoost(row);
        reward = PlayerCases.OpenCase(row);
        Assert.InRange(reward.Money[0].Value, 50, 100);
        Assert.Contains(reward.Cards, c => c.Rare == CardBase.CardRare.Common);
        Assert.Equal(3, PlayerCases.CaseCount);

        // Here the drop lists its cards by name, rarity Epic, with exactly 2 cards. The names
        // resolve to IDs 10 and 11, and each reward card takes the drop's rarity.
        var named = new Case { ID = 5, Cards = new[] { new Case.CardDrop {
            Cards = new[] { new Case.CardRef { Name = "shield" }, new Case.CardRef { Name = "mine" } },
            CardRare = CardBase.CardRare.Epic, MinCount = 2, MaxCount = 2 } } };
        PlayerCases.AddCase(named);
        reward = PlayerCases.OpenInstantCase(named);
        Assert.Equal(2, reward.Cards.Count);
        Assert.All(reward.Cards, c => Assert.True((c.ID == 10 || c.ID == 11) && c.Rare == CardBase.CardRare.Epic));

        // A new start reads the cases back from their encrypted keys.
        var openAt = PlayerCases.GetCase(0).OpenAt;
        // Restart rebuilds the cases from the saved file. The count and the first row's OpenAt
        // must match what was there before.
        Profile.Restart();
        Assert.Equal(3, PlayerCases.CaseCount);
        Assert.Equal(openAt, PlayerCases.GetCase(0).OpenAt);
        // A row string that can't be parsed gives case ID 0.
        Assert.Equal(0, new PlayerCases.CaseRow("broken").CaseID);
    }
}
