/*
 * A pickup that heals the collecting tank by a serialized amount, passing no source object, then
 * shows a heal explosion at the pickup's position.
 */
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	public class CollectableHealth : CollectableObject {
		[SerializeField]
		float health;
		[SerializeField]
		bool owerHealth;

		public override void Collect(TankObject tank)
		{
            tank.TankController.Heal(health, null, owerHealth);
			ExplosionController.Show(
				ExplosionController.ExplosionType.PickHeal, transform.position);
		}
	}
}
