/*
 * A pickup that passes its serialized bonus to the collecting tank's params.
 */
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	public class CollectableBonus : CollectableObject {
		[SerializeField]
		Game.Tank.TankParams.Bonus bonus;

		public override void Collect(TankObject tank)
		{
			tank.TankParams.AddBonus(bonus);
		}
	}
}
