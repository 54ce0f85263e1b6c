/*
 * Serializable record of one weapon's damage, timing, scatter, range, bullet kind, icon, shoot
 * effect and sounds, with no behaviour of its own.
 */
using System;
using Game;
using UnityEngine;

[Serializable]
public class Weapon {
    public string Name ;
    public int ID;

    public float BaseDamage;
    public float ShootDelay;
    public float MinScatter;
    public float MaxScatter;

    public float AimDelay;
    public float Range;
    public float BaseSpeed;
    public float ExplosionRange;
    public float InvisibleDelay;
    public BulletController.BulletsType BulletsType;

    public WeaponType Type;

    public Sprite ButtonIcon;

    public Explosion ShootEffect;
    public AudioClip[] ShootSounds;
    
    public bool Autotarget;
	
	/// <summary>
	/// Only Maingun marks an actual gun; None is the default value.
	/// </summary>
	public enum WeaponType
	{
		None,
		Maingun
	}
}
