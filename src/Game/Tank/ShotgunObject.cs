using UnityEngine;

namespace Game.Tank
{
    public class ShotgunObject : WeaponObject
    {
        [SerializeField] int bulletsCount;

        public override void Shoot(float damage, int team, float speed, float range, float scatter, DestroyableObject sender)
        {
            // Each pellet aims one unit ahead of the shoot point, kept at muzzle height, and veers
            // sideways by a random share of the scatter, so at full range it lands within scatter
            // units either side of the aim line.
            for (int i = 0; i < bulletsCount; i++)
            {
                float v = Random.Range(-scatter, scatter) / range;
                Vector3 target = ShootPoint.position + ShootPoint.forward + sender.transform.right * v;
                target.y = ShootPoint.position.y;
                // Damage is split evenly between the pellets; a bulletsCount of zero fires no
                // pellets.
                BulletController.Launch(bulletsType, ShootPoint.position, target, damage / bulletsCount, team, speed, range, sender);
            }
            if (sound != null)
                Dordevel.SoundManager.Play(sound, ShootPoint.position);
            if (shootEffect != null)
            {
                shootEffect.Show(ShootPoint.transform, true);
            }
        }
    }
}
