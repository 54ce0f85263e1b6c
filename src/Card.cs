using System;
using System.Collections.Generic;
using System.Globalization;
using Game.Tank;

/// <summary>
/// One owned card: an ID in CardList, a rarity and a level (1 to MaxLevel). Values, ValuesInfo and
/// Power follow from the CardBase for that rarity and level; they are computed on first use and
/// again after ID, Rare or Level change, or on RefreshValues.
/// </summary>
public class Card
{
    public const int MaxLevel = 20;

    public int ID { get; set; }
    public CardBase.CardRare Rare { get; set; }
    public int Level { get; set; } = 1;

    private string computedFor;
    private int power;
    private TankParams.ParamValue[] values;
    private List<ValueInfo> valuesInfo;

    /// <summary>One stat row of the card info: texts of the value now and at the next level.</summary>
    public class ValueInfo
    {
        public TankParams.ParamType Type;
        public string Name;
        public string Value;
        /// <summary>Empty at the level cap.</summary>
        public string NextLevelValue;
    }

    public Card()
    {
    }

    /// <summary>Parses the "ID|Rare|Level" form of ToString; bad parts keep the defaults (ID 0, lowest rarity, level 1).</summary>
    public Card(string data)
    {
        var split = (data ?? string.Empty).Split('|');
        int value;
        if (split.Length > 0 && int.TryParse(split[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= 0)
            ID = value;
        if (split.Length > 1 && int.TryParse(split[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && Enum.IsDefined(typeof(CardBase.CardRare), value))
            Rare = (CardBase.CardRare)value;
        if (split.Length > 2 && int.TryParse(split[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            Level = Math.Max(1, Math.Min(MaxLevel, value));
    }

    public override string ToString()
    {
        return ID + "|" + (int)Rare + "|" + Level;
    }

    /// <summary>Null when the ID is not in CardList.</summary>
    public CardBase CardBase => Data.CardList.GetCard(ID);

    public int Power { get { Compute(); return power; } }

    /// <summary>Parameter changes at this rarity and level; null when the card has no base.</summary>
    public TankParams.ParamValue[] Values { get { Compute(); return values; } }

    public List<ValueInfo> ValuesInfo { get { Compute(); return valuesInfo; } }

    public void RefreshValues()
    {
        computedFor = null;
        Compute();
    }

    private void Compute()
    {
        string key = ToString();
        if (key == computedFor) return;
        computedFor = key;

        var cardBase = CardBase;
        if (cardBase == null)
        {
            power = 0;
            values = null;
            valuesInfo = new List<ValueInfo>();
            return;
        }

        float multiplier = Data.CardList.GetRareMultiplier(Rare);
        power = (int)Math.Round(CardBase.LevelValue(cardBase.Power, Level) * multiplier);

        var parameters = cardBase.Params ?? new CardBase.CardParam[0];
        values = new TankParams.ParamValue[parameters.Length];
        valuesInfo = new List<ValueInfo>();
        for (int i = 0; i < parameters.Length; i++)
        {
            float value = CardBase.LevelValue(parameters[i].Levels, Level) * multiplier;
            values[i] = new TankParams.ParamValue { Type = parameters[i].Type, Value = value };
            valuesInfo.Add(new ValueInfo
            {
                Type = parameters[i].Type,
                Name = parameters[i].Name,
                Value = Format(parameters[i].Type, value),
                NextLevelValue = Level < MaxLevel ? Format(parameters[i].Type, CardBase.LevelValue(parameters[i].Levels, Level + 1) * multiplier) : string.Empty
            });
        }
    }

    /// <summary>Health, Speed and Mass are amounts; the other parameters are multiplier changes shown in percent.</summary>
    public static string Format(TankParams.ParamType type, float value)
    {
        if (type == TankParams.ParamType.Health || type == TankParams.ParamType.Speed || type == TankParams.ParamType.Mass)
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        return (value * 100f).ToString("+0.#;-0.#;0", CultureInfo.InvariantCulture) + "%";
    }
}
