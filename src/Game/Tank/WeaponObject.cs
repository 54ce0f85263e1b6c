/*
 * Base weapon visual. Shoot launches one bullet through BulletController from just in front of the
 * sender along the ShootPoint's forward direction, then plays the optional sound and muzzle
 * effect. Subclasses may override Shoot.
 */
using UnityEngine;

namespace Game.Tank
{
	/// <summary>
	/// Base class for visual of weapon.
	/// </summary>
	public class WeaponObject : MonoBehaviour
	{
		public Transform ShootPoint;

		[SerializeField]
		protected BulletController.BulletsType bulletsType;

		[SerializeField]
		protected Explosion shootEffect;

		[SerializeField]
		protected AudioClip sound;

		public virtual void Shoot(float damage, int team, float speed, float range, float scatter, DestroyableObject sender)
		{
			float xCoef = 0f;

			// The bullet starts half a unit ahead of the sender's centre and one unit up.
			Vector3 launchPosition = sender.Center + ShootPoint.forward * 0.5f + Vector3.up;

			Vector3 targetPosition = launchPosition + ShootPoint.forward + ShootPoint.right * xCoef;
			// The target point is one unit ahead at the launch height, so the bullet flies level.
			// The scatter argument does not alter this direction.
			targetPosition.y = launchPosition.y;

			BulletController.Launch(bulletsType,
				launchPosition,
				targetPosition,
				damage,
				team,
				speed,
				range,
				sender);

			if (sound != null)
			{
				Dordevel.SoundManager.Play(sound, ShootPoint.position,false);
			}			
			if (shootEffect != null)
			{
				shootEffect.Show(ShootPoint.transform, true);
			}
		}
	}
}
