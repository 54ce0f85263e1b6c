/*
 * Each frame shows every tank on the player's team and every tank the visibility system lists as
 * seen by that team, and hides the rest.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	public class PlayerVisionController : MonoBehaviour {
		TankObject playerTank;

		public void Init(TankObject playerTank)
		{
			this.playerTank = playerTank;
			Refresh();
		}

		void Update() {
			Refresh();
		}

		void Refresh() 
		{
			List<TankObject> teamVisible =
				VisibilityController.GetTeamVisible(playerTank.TankController.Team);
			for (int i = 0; i < GameInfo.Tanks.Count; i++)
			{
				// Teammates stay visible whatever the visibility list holds.
				if (GameInfo.Tanks[i].TankController.Team == playerTank.TankController.Team || teamVisible.Contains(GameInfo.Tanks[i]))
					GameInfo.Tanks[i].TankRenderer.Show();
				else
					GameInfo.Tanks[i].TankRenderer.Hide();
			}
		}
	}
}
