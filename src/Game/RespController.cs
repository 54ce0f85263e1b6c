/*
 * Spawns each tank registered at Init once, and respawns it RespDelay seconds after each death at
 * one of its team's points, then re-Inits it to full health. RespDelay is read when the death
 * happens.
 */
using System.Linq;
using UnityEngine;
using Game.Tank;
using DG.Tweening;
using Default.Utils;

namespace Game {
	public class RespController : MonoBehaviour {
		MapInfo mapInfo;

		public void Init(MapInfo mapInfo)
		{
			this.mapInfo = mapInfo;
			for (int i = 0; i < GameInfo.Tanks.Count; i++)
			{
				Resp(GameInfo.Tanks[i].TankController);
				GameInfo.Tanks[i].TankController.OnDie.AddListener((tank, from) =>
					{
						TankDied(tank);
					});
			}
		}

		private void TankDied(DestroyableObject tank)
		{
			DOVirtual.DelayedCall(GameInfo.RespDelay, delegate() {
				Resp(tank as TankController);
			});
		}

		private void Resp(TankController tank)
		{
			Transform place = GetPoint(mapInfo.GetRespPoints(tank.Team), tank);
			tank.Place(place);
			tank.Init();
		}

		/// <summary>
		/// Takes the first point more than 2 units from every other tank, else the one whose
		/// nearest other tank is farthest. Distances start at 1000, so with no other tanks the
		/// first point wins.
		/// </summary>
		private Transform GetPoint(Transform[] points, TankController tank)
		{
			float bestDist = 0;
			int bestDistIndex = 0;
			for (int i = 0;i < points.Length; i++)
			{
				float currentDist = 1000;
				for (int j = 0; j < GameInfo.Tanks.Count; j++)
				{
					if (GameInfo.Tanks[j].TankController != tank)
					{
						Vector3 delta = points[i].position - GameInfo.Tanks[j].TankController.Center;
						float dist = delta.magnitude;
						if (dist < currentDist)
							currentDist = dist;
					}
				}
				if (currentDist > 2)
					return points[i];
				if (bestDist < currentDist)
				{
					bestDist = currentDist;
					bestDistIndex = i;
				}
			}
			return points[bestDistIndex];
		}
	}
}
