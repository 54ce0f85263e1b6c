using System;
using UnityEngine;

/// <summary>
/// Base of the shield, mine and heal-spot configs kept in the WeaponList asset; Type tells which
/// subclass an instance is.
/// </summary>
[Serializable]
public class ActionWeapon
{
    public string Name;
    public int ID;

    public float UseDelay;
    public float InvisibleDelay;

    public Sprite ButtonIcon;

    public virtual ActionWeaponType Type => ActionWeaponType.None;

    public enum ActionWeaponType
    {
        None,
        Shield,
        Mine,
        Healspot
    }
}
