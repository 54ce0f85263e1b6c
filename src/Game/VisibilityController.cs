using System.Collections.Generic;
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	/// <summary>
	/// Which enemy tanks each team can see, worked out on every call from the live tank list.
	/// </summary>
	public static class VisibilityController {
		/// <summary>An active team-mate this close sees a tank even inside a hiding zone.</summary>
		public const float NearDistance = 6f;

		static List<TankObject> tanks = new List<TankObject>();

		public static void Reset()
		{
			tanks = new List<TankObject>();
		}

		/// <summary>Keeps the list itself, so tanks added later are seen too.</summary>
		public static void Start(List<TankObject> tanks)
		{
			VisibilityController.tanks = tanks ?? new List<TankObject>();
		}

		/// <summary>Enemies of team that it sees; never null, never holds team-mates.</summary>
		public static List<TankObject> GetTeamVisible(int team)
		{
			var result = new List<TankObject>();
			for (int i = 0; i < tanks.Count; i++)
			{
				if (tanks[i] == null || tanks[i].TankController.Team == team)
					continue;
				if (CanSee(team, tanks[i]))
					result.Add(tanks[i]);
			}
			return result;
		}

		/// <summary>
		/// A tank outside a hiding zone, or revealed by shooting or a hit, is seen by all; one in a
		/// zone only by an active enemy of it in the same zone or within NearDistance.
		/// </summary>
		public static bool CanSee(int team, TankObject other)
		{
			var target = other.TankController;
			if (target.IsVisible)
				return true;
			for (int i = 0; i < tanks.Count; i++)
			{
				var watcher = tanks[i] == null ? null : tanks[i].TankController;
				if (watcher == null || watcher.Team != team || !watcher.IsActive)
					continue;
				if (watcher.HideCollider == target.HideCollider ||
					(watcher.Center - target.Center).magnitude <= NearDistance)
					return true;
			}
			return false;
		}
	}
}
