/*
 * Static match record. AddTank registers a tank with zeroed counters keyed by its controller and
 * hooks its hit, death, shot and skill events to the handlers here, which update those counters.
 * Reset empties the collections but leaves PlayerTank, RespDelay and event listeners as they are;
 * it has to run before tanks are added again, since AddTank throws on a controller already
 * present. OnKill and OnScoreChange pass each death, and each credited kill's team, on to
 * listeners.
 */
using System.Collections.Generic;
using Default.Utils;
using static Game.Tank.TankConstructor;

namespace Game {
	public static class GameInfo {
		public static readonly Event<int> OnScoreChange = new Event<int>();
		public static readonly Event<DestroyableObject, DestroyableObject> OnKill =
			new Event<DestroyableObject, DestroyableObject>();

		public static readonly List<TankObject> Tanks = new List<TankObject>();
		public static readonly Dictionary<DestroyableObject, int> Kills = new Dictionary<DestroyableObject, int>();
		public static readonly Dictionary<DestroyableObject, int> Deaths = new Dictionary<DestroyableObject, int>();
		public static readonly Dictionary<DestroyableObject, float> DamageDone = new Dictionary<DestroyableObject, float>();
		public static readonly Dictionary<DestroyableObject, float> DamageTaken = new Dictionary<DestroyableObject, float>();
		public static readonly Dictionary<DestroyableObject, int> Shots = new Dictionary<DestroyableObject, int>();
		public static readonly Dictionary<DestroyableObject, int> Hits = new Dictionary<DestroyableObject, int>();
		public static readonly Dictionary<DestroyableObject, int> SkillsUsed = new Dictionary<DestroyableObject, int>();
		public static readonly Dictionary<int, int> TeamKills = new Dictionary<int, int>();

		public static TankObject PlayerTank;
		public static float RespDelay = 5;

		public static void Reset()
		{
			Tanks.Clear();
			Kills.Clear();
			Deaths.Clear();
			DamageDone.Clear();
			DamageTaken.Clear();
			Shots.Clear();
			Hits.Clear();
			SkillsUsed.Clear();
			TeamKills.Clear();
		}

		public static void AddTank(TankObject tank)
		{
			Tanks.Add(tank);
			Kills.Add(tank.TankController, 0);
			Deaths.Add(tank.TankController, 0);
			DamageDone.Add(tank.TankController, 0);
			DamageTaken.Add(tank.TankController, 0);
			Shots.Add(tank.TankController, 0);
			Hits.Add(tank.TankController, 0);
			SkillsUsed.Add(tank.TankController, 0);
			// Teammates share one TeamKills entry, so only the first tank of a team creates it.
			if (!TeamKills.ContainsKey(tank.TankController.Team))
				TeamKills.Add(tank.TankController.Team, 0);
			tank.TankController.OnHit.AddListener(OnTankHit);
			tank.TankController.OnDie.AddListener(OnTankKill);
			tank.WeaponController.OnWeaponShoot.AddListener(OnWeaponShot);
			tank.WeaponController.OnActionWeaponUse.AddListener(OnSkillUse);
		}

		public static void OnTankKill(DestroyableObject who, DestroyableObject from)
		{
			// A null or unregistered killer leaves kills and scores unchanged, yet OnKill still
			// fires.
			if (who != null && Deaths.ContainsKey(who))
				Deaths[who]++;
			if (from != null && Kills.ContainsKey(from))
			{
				Kills[from]++;
				// The score goes to the killer's team as it stands at the moment of the kill.
				TeamKills[from.Team]++;
				OnScoreChange.Invoke(from.Team);
			}
			OnKill.Invoke(who, from);
		}

		public static void OnTankHit(DestroyableObject who, DestroyableObject from, float damage)
		{
			if (who != null && DamageTaken.ContainsKey(who))
				DamageTaken[who] += damage;
			if (from != null && DamageDone.ContainsKey(from))
				DamageDone[from] += damage;
			// Each OnHit from a registered attacker counts one hit, whatever the damage.
			if (from != null && Hits.ContainsKey(from))
				Hits[from]++;
		}

		public static void OnWeaponShot(DestroyableObject who, Weapon what)
		{
			// There is no key check here, so the shooter must have been passed to AddTank first.
			if (who != null)
				Shots[who]++;
		}

		public static void OnSkillUse(DestroyableObject who, ActionWeapon what)
		{
			if (who != null)
				SkillsUsed[who]++;
		}
	}
}
