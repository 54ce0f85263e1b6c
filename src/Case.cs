using System;
using UnityEngine;

/// <summary>
/// Config of one case kind, kept in the CaseList asset: its timer, icons and loot. TimeToOpen is in
/// seconds; zero or less makes an instant case.
/// </summary>
[Serializable]
public class Case
{
    public int ID;
    /// <summary>Localisation key and lookup name.</summary>
    public string Name;
    public float TimeToOpen;
    public Sprite Icon;
    public Sprite IconOpen;
    public ResourceDrop[] Resourses;
    public CardDrop[] Cards;

    /// <summary>An amount of one currency from MinCount to MaxCount - 1.</summary>
    [Serializable]
    public class ResourceDrop
    {
        public PlayerInfo.Money.Param Type;
        public int MinCount;
        public int MaxCount;
    }

    /// <summary>
    /// A group of card draws at one rarity: MinCount sure draws, then up to MaxCount draws each with
    /// DropChance; the pool is the named cards, or with AllCards every card available at CardRare.
    /// </summary>
    [Serializable]
    public class CardDrop
    {
        public bool AllCards;
        public CardRef[] Cards;
        public CardBase.CardRare CardRare;
        public int MinCount;
        public int MaxCount;
        public float DropChance;
    }

    [Serializable]
    public class CardRef
    {
        public string Name;
    }
}
