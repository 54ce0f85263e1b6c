/*
 * Runs a tank's main gun and its action weapons for whichever controller calls it. Init copies the
 * cooldowns. Update advances the cooldown timers, adjusts aim scatter from the tank's movement,
 * and turns the tower toward the target. ShootWeapon and UseAction fire only while the tank is
 * active and the weapon has reloaded; afterwards they raise an event and reset the timer. Scatter
 * is raised by movement and by target changes, decays while the tank stands still, and feeds
 * GetScatter for each shot.
 */
using System;
using UnityEngine;
using Default.Utils;

namespace Game.Tank
{
	/// <summary>
	/// Controller for weapon using and targetting.
	/// Is used by player and bot.
	/// </summary>
	public class WeaponController : MonoBehaviour
	{
		/// <summary>
		/// Raised after a successful shot or action-weapon use, passing the tank's controller and
		/// the weapon used.
		/// </summary>
		public Default.Utils.Event<DestroyableObject, Weapon> OnWeaponShoot = new Default.Utils.Event<DestroyableObject, Weapon>();
		public Default.Utils.Event<DestroyableObject, ActionWeapon> OnActionWeaponUse = new Default.Utils.Event<DestroyableObject, ActionWeapon>();

		TankConstructor.TankObject tank;

		Vector3 targetPosition;
		Transform target;

		/// <summary>
		/// Seconds since the last shot. It starts at ShootDelay, so the gun begins fully or partly
		/// reloaded depending on the Reload multipliers.
		/// </summary>
		float weaponDelay;

		/// <summary>
		/// Per-weapon timers with the same meaning, one for each entry of tank.ActionWeapons in the
		/// same order.
		/// </summary>
		float[] actionWeaponsDelays;

		/// <summary>
		/// Spread factor kept between 0 (steady aim) and 1 (full spread).
		/// </summary>
		float scatter;

		Vector3 lastTankPosition;

		/// <summary>
		/// The weapon object that fires next. It cycles, so multiple barrels take turns.
		/// </summary>
		int weaponObjectIndex = 0;

		bool initialized = false;

		public void Init(TankConstructor.TankObject tank)
		{
			this.tank = tank;
			targetPosition = transform.position + transform.forward * 100f;

			// The timers are built only on the first Init. A later Init keeps the cooldown
			// progress and does not resize the array.
			if (!initialized)
			{
				weaponDelay = tank.Weapon.ShootDelay;

				actionWeaponsDelays = new float[tank.ActionWeapons.Length];
				for (int i = 0; i < actionWeaponsDelays.Length; i++)
				{
					actionWeaponsDelays[i] = tank.ActionWeapons[i].UseDelay;
				}
				initialized = true;
			}
			lastTankPosition = tank.transform.position;
		}

		void Update()
		{
			// The timers advance even while the tank is inactive, so cooldowns keep running.
			weaponDelay += Time.deltaTime;
			for (int i = 0; i < actionWeaponsDelays.Length; i++)
			{
				actionWeaponsDelays[i] += Time.deltaTime;
			}

			if (tank.TankController.IsActive)
			{
				Vector3 tankMove = tank.transform.position - lastTankPosition;
				// The tank counts as moving when it travels more than about 0.03 units per frame
				// (squared length above 0.001).
				if (tankMove.sqrMagnitude > 0.001f)
				{
					// Scatter accumulates the distance moved and is capped at 1. For example, 0.2
					// units per frame reaches full spread in five frames.
					scatter += tankMove.magnitude;
					if (scatter > 1f)
						scatter = 1f;
				}
				else
				{
					// The per-second decay rate is the weapon's AimDelay multiplied by the
					// weapon-level and tank-level AimDelay parameters.
					scatter -= tank.Weapon.AimDelay * tank.TankParams.GetWeaponParam(TankParams.ParamType.AimDelay) * tank.TankParams[TankParams.ParamType.AimDelay] * Time.deltaTime;
					if (scatter < 0)
						scatter = 0;
				}
				lastTankPosition = tank.transform.position;

				if (target != null)
					targetPosition = target.position;
				RotateTower();
			}
			else
			{
				// An inactive tank drops its tracked target, but targetPosition keeps its last
				// value.
				target = null;
			}
		}

		public void SetTarget(Transform target)
		{
			// Any change of target, including to or from null, resets the aim to full scatter.
			if (target != this.target)
				scatter = 1f;

			this.target = target;

			if (target != null)
				targetPosition = target.position;
		}

		public void ShootWeapon()
		{
			// The required reload is ShootDelay times the weapon and tank Reload multipliers. For
			// example, 2 s × 0.8 × 1 means 1.6 s must pass.
			if (!tank.TankController.IsActive||weaponDelay < tank.Weapon.ShootDelay * tank.TankParams.GetWeaponParam(TankParams.ParamType.Reload) * tank.TankParams[TankParams.ParamType.Reload])
				return;

			// Damage and range are scaled by both multipliers, while bullet speed stays at the
			// base value.
			tank.WeaponObject[weaponObjectIndex].Shoot(tank.Weapon.BaseDamage * tank.TankParams.GetWeaponParam(TankParams.ParamType.Damage) * tank.TankParams[TankParams.ParamType.Damage],
				tank.TankController.Team,
				tank.Weapon.BaseSpeed,
				tank.Weapon.Range * tank.TankParams.GetWeaponParam(TankParams.ParamType.Range) * tank.TankParams[TankParams.ParamType.Range],
				GetScatter(),
				tank.TankController);

			// With two weapon objects, the barrels alternate 0, 1, 0, and so on.
			weaponObjectIndex = (weaponObjectIndex + 1) % tank.WeaponObject.Length;

			OnWeaponShoot.Invoke(tank.TankController, tank.Weapon);

			weaponDelay = 0;
		}

		public void UseAction(int id)
		{
			// An action weapon's reload uses only its own Reload parameter, not the tank-level
			// one.
			if (!tank.TankController.IsActive || actionWeaponsDelays[id] < tank.ActionWeapons[id].UseDelay * tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Reload))
				return;

			// Each case casts to the concrete class for its Type. A type with no case still raises
			// the event and resets the timer.
			switch (tank.ActionWeapons[id].Type)
			{
				case ActionWeapon.ActionWeaponType.Shield:
					Weapons.Shield wpShield = (Weapons.Shield) tank.ActionWeapons[id];
					ShieldObject sObj = Instantiate(wpShield.Object);
					sObj.SetName("Shield_" + tank.TankController.Name);
					sObj.SetTeam(tank.TankController.Team);
					// The shield spawns 2 units ahead of the tank. The Health and Speed parameters
					// are added to its health and lifetime.
					sObj.Init(tank.TankController.Center + tank.transform.forward * 2f, 
						tank.transform.eulerAngles, 
						wpShield.Health + tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Health),
						wpShield.Time + tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Speed),
						tank);
					break;
				case ActionWeapon.ActionWeaponType.Mine:
					Weapons.Mine wpMine = (Weapons.Mine) tank.ActionWeapons[id];
					MineObject mObj = Instantiate(wpMine.Object);
					mObj.SetName("Mine_" + tank.TankController.Name);
					mObj.SetTeam(tank.TankController.Team);
					// The mine spawns 2 units behind the tank. Its damage is multiplied, while its
					// health and lifetime bonuses are added.
					mObj.Init(tank.TankController.Center + tank.transform.forward * -2f, 
						tank.transform.eulerAngles, 
						wpMine.Health + tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id],TankParams.ParamType.Health),
						wpMine.Time + tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Speed),
						wpMine.Damage * tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Damage),
						tank);
					break;
				case ActionWeapon.ActionWeaponType.Healspot:
					Weapons.HealSpot wpHeal = (Weapons.HealSpot) tank.ActionWeapons[id];
					HealSpotObject hObj = Instantiate(wpHeal.Object);
					hObj.SetName("HealSpot_" + tank.TankController.Name);
					hObj.SetTeam(tank.TankController.Team);
					// The heal spot spawns at the tank's centre. The Health parameter is added to
					// its heal per second, and its range is multiplied.
					hObj.Init(tank.TankController.Center,
						tank.transform.eulerAngles,
						wpHeal.Health,
						wpHeal.Time + tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Speed),
						wpHeal.HealPerSecond + tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Health),
						wpHeal.Range * tank.TankParams.GetActionWeaponParam(tank.ActionWeapons[id], TankParams.ParamType.Range),
                        tank);
					break;
			}

			OnActionWeaponUse.Invoke(tank.TankController, tank.ActionWeapons[id]);

			actionWeaponsDelays[id] = 0;
		}

		void RotateTower()
		{
			// Quaternion.Lerp clamps t to 1, so the tower snaps to face the target each frame,
			// using the chassis up vector.
			tank.TowerObject.transform.rotation = Quaternion.Lerp(tank.TowerObject.transform.rotation,
				Quaternion.LookRotation(targetPosition -
				tank.TowerObject.transform.position, tank.ChassisObject.transform.up),
				450f);
			
			Vector3 towerEuler = tank.TowerObject.transform.localEulerAngles;
			// Zeroing local x and z leaves the tower only its yaw relative to the chassis.
			towerEuler.x = 0;
			towerEuler.z = 0;
			tank.TowerObject.transform.localEulerAngles = towerEuler;
		}

		/// <summary>
		/// Return normalized value of weapon reload.
		/// </summary>
		/// <returns></returns>
		public float GetWeaponDelay()
		{
			// This is normalized against the base ShootDelay only: it returns 1 right after a shot
			// and 0 once ShootDelay has passed. For example, weaponDelay 1 with ShootDelay 2 gives
			// 0.5.
			return Mathf.Max(1f - weaponDelay / tank.Weapon.ShootDelay,0);
		}

		public float GetActionWeaponDelay(int index)
		{
			// Works the same way for an action weapon; index must be a valid position in
			// ActionWeapons.
			return Mathf.Max(1f - actionWeaponsDelays[index] / tank.ActionWeapons[index].UseDelay,0);
		}

		public Weapon GetWeapon()
		{
			return tank.Weapon;
		}

		public ActionWeapon GetActionWeapon(int index)
		{
			// An out-of-range index returns null instead of throwing.
			if (index >= 0 && index < tank.ActionWeapons.Length) {
				return tank.ActionWeapons[index];
			}
			return null;
		}

		public Vector3 GetHitPosition()
		{
			// Casts up to 100 units from the barrel that fires next, against the layer mask given
			// in the call.
			RaycastHit[] hits = Physics.RaycastAll(tank.WeaponObject[weaponObjectIndex].ShootPoint.position,tank.WeaponObject[weaponObjectIndex].ShootPoint.forward,100f,5121);
			if (hits != null && hits.Length > 0)
			{
				Default.Utils.Utils.SortRaycastResult(hits);
				for (int i = 0; i < hits.Length; i++)
				{
					// The destroyable owner is read from the collider's object, or through a
					// DestroyableObjectCollider that links to it.
					DestroyableObject obj = hits[i].collider.gameObject.GetComponent<DestroyableObject>();
					if (obj == null)
					{
						DestroyableObjectCollider objCol = hits[i].collider.gameObject.GetComponent<DestroyableObjectCollider>();
						if (objCol != null)
							obj = objCol.Object;
					}
					if (obj != null)
					{
						// The own tank and same-team objects on layer 12 are skipped (&& binds
						// tighter than ||). The first remaining hit is returned, even plain
						// geometry.
						if (obj == tank.TankController||obj.gameObject.layer == 12 && obj.Team == tank.TankController.Team)
						{
							continue;
						}
					}

					return hits[i].point;
				}
			}


			// With no usable hit, the aim point is 100 units ahead of the shoot point.
			return tank.WeaponObject[weaponObjectIndex].ShootPoint.position + tank.WeaponObject[weaponObjectIndex].ShootPoint.forward * 100f;
		}

		public float GetScatter()
		{
			// A linear blend between the min and max scatter. For example, Min 1, Max 5, scatter
			// 0.5 and multiplier 1 gives 3.
			return (tank.Weapon.MinScatter + (tank.Weapon.MaxScatter - tank.Weapon.MinScatter) * scatter)*tank.TankParams.GetWeaponParam(TankParams.ParamType.Scatter);
		}

		public Vector3 GetTargetPosition()
		{
			return targetPosition;
		}

		public void ResetTarget()
		{
			target = null;
			// Restores the same default aim point that Init sets.
			targetPosition = transform.position + transform.forward * 100f;
		}
	}
}
