using System;
using Game;

namespace Weapons
{
    /// <summary>A placed wall that blocks bullets until its health or time runs out.</summary>
    [Serializable]
    public class Shield : ActionWeapon
    {
        public float Health;
        public float Time;
        public ShieldObject Object;

        public override ActionWeaponType Type => ActionWeaponType.Shield;
    }

    /// <summary>A mine that explodes under an enemy.</summary>
    [Serializable]
    public class Mine : ActionWeapon
    {
        public float Health;
        public float Time;
        public float Damage;
        public MineObject Object;

        public override ActionWeaponType Type => ActionWeaponType.Mine;
    }

    /// <summary>A spot that heals allies standing within Range.</summary>
    [Serializable]
    public class HealSpot : ActionWeapon
    {
        public float Health;
        public float Time;
        public float HealPerSecond;
        public float Range;
        public HealSpotObject Object;

        public override ActionWeaponType Type => ActionWeaponType.Healspot;
    }
}
