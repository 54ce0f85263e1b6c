using System;
using Game.Tank;
using UnityEngine;

/// <summary>
/// Config of one card kind, kept in the CardList asset. Per-level rows (Power, each Params entry)
/// hold one value per level from level 1; levels past the row continue with its last step.
/// </summary>
[Serializable]
public abstract class CardBase
{
    public int ID;
    /// <summary>Localisation key and lookup name.</summary>
    public string Name;
    /// <summary>Localisation key of the description; empty means Name + "_descr".</summary>
    public string Description;
    public Sprite Icon;
    public Sprite SpecialIcon;
    public CardRare[] AvailableRare;
    public float[] Power;
    public CardParam[] Params;

    public abstract CardType Type { get; }

    /// <summary>Tab order of the equipment window; keep it stable, it is serialized.</summary>
    public enum CardType
    {
        Chassis,
        Tower,
        Weapon,
        ActionWeapon,
        Passive
    }

    /// <summary>Common to rare; the int value sets the sell price.</summary>
    public enum CardRare
    {
        Common,
        Rare,
        Epic,
        Legendary
    }

    /// <summary>One tank parameter the card changes, with one value per level.</summary>
    [Serializable]
    public class CardParam
    {
        public TankParams.ParamType Type;
        /// <summary>Localisation key shown instead of the Type name, if set.</summary>
        public string Name;
        public float[] Levels;
    }

    /// <summary>Value of a per-level row at level (from 1); past the row's end it grows by the last step.</summary>
    public static float LevelValue(float[] row, int level)
    {
        if (row == null || row.Length == 0) return 0f;
        if (level < 1) level = 1;
        if (level <= row.Length) return row[level - 1];
        float step = row.Length > 1 ? row[row.Length - 1] - row[row.Length - 2] : 0f;
        return row[row.Length - 1] + step * (level - row.Length);
    }
}

[Serializable]
public class ChassisCardBase : CardBase
{
    public ChassisObject ChassisObject;
    public override CardType Type => CardType.Chassis;
}

[Serializable]
public class TowerCardBase : CardBase
{
    public TowerObject TowerObject;
    public override CardType Type => CardType.Tower;
}

[Serializable]
public class WeaponCardBase : CardBase
{
    public WeaponObject WeaponObject;
    /// <summary>ID in WeaponList.items.</summary>
    public int WeaponID;
    public override CardType Type => CardType.Weapon;
}

[Serializable]
public class ActionWeaponCardBase : CardBase
{
    /// <summary>ID among the WeaponList shields, mines and heal spots.</summary>
    public int ActionWeaponID;
    public override CardType Type => CardType.ActionWeapon;
}

[Serializable]
public class PassiveCardBase : CardBase
{
    public Sprite SmallIcon;
    public override CardType Type => CardType.Passive;
}
