/*
 * Builds a match when the scene starts. Awake initializes shared systems; Start resets GameInfo,
 * creates the player tank on team 0, then adds bots with generated cards and an AI duelist until
 * six tanks exist. It then starts respawns, visibility, the player's vision, camera and fight UI,
 * waits one frame, and only then unpauses time, counts a started game and hides the loading
 * screen. Preferences are saved when this object is destroyed.
 */
using Default;
using Default.Utils;
using Game.UI;
using System.Collections;
using System.Collections.Generic;
using static Game.Tank.TankConstructor;
using Game.Tank;
using UnityEngine;
using PlayerInfo;
using Dordevel;

namespace Game {
	public class GameSceneInitializer : MonoBehaviour {
		private void Awake()
		{
			SavePrefs.Init();
			SynchronizedTime.Init();
			PlayerInfoInitializer.Init();
		}

		private IEnumerator Start() 
		{
			GameInfo.Reset();
			ExplosionController.Init();
			BulletController.Init();
			GameInfo.RespDelay = 5;

			var mapInfo = FindObjectOfType<MapInfo>();
			
			//Init player
			TankObject playerTank = TankConstructor.GetTank(PlayerStatistics.Name, PlayerCards.Equipped);
			playerTank.TankController.SetTeam(0);
			playerTank.TankController.SetName(PlayerStatistics.Name);
			playerTank.TankRenderer.Init(playerTank.TankController.Team);
			GameInfo.AddTank(playerTank);
			GameInfo.PlayerTank = playerTank;
			// Sum of the equipped cards' Power; bot cards are generated from this scaled by power.
			int playerPower = 0;
			for (int i = 0; i < PlayerCards.Equipped.Count; i++)
				playerPower += PlayerCards.Equipped[i].Power;

			//Init bots
			AI.BotNames.Reset();
			int botIndex = 0;
			while (GameInfo.Tanks.Count < 6) {
				// Skill estimate from the player's record, each term capped at 1: 6 kills and 4
				// deaths give 6/6 = 1, and 3 wins in 10 games give 3/15 = 0.2, so 1.2 before
				// jitter and the 0 to 2 clamp.
				float power = 
					Mathf.Min(1, (float)PlayerStatistics.Get(
						PlayerStatistics.ParamType.Kill) / (float)(PlayerStatistics.Get(
						PlayerStatistics.ParamType.Death) + 2)) + 
					Mathf.Min(1, (float)PlayerStatistics.Get(
						PlayerStatistics.ParamType.GameWon) / (float)(PlayerStatistics.Get(
						PlayerStatistics.ParamType.GameStart) + 5));
				power += Random.Range(-0.1f, 0.1f);
				if (power < 0)
					power = 0;
				if (power > 2)
					power = 2;
				List<int> cardIds = new List<int> {
					new int[] { 0, 3, 4 }[Random.Range(0, 3)],
					new int[] { 1, 5, 6 }[Random.Range(0, 3)],
					new int[] { 2, 7, 9 }[Random.Range(0, 3)] };
				// One random id per equipped slot past the first three, so a player with five
				// cards faces bots with five ids.
				for (int i = 3; i < PlayerCards.Equipped.Count; i++)
					cardIds.Add(Random.Range(10, 17));
				string name = AI.BotNames.GetName();
				TankObject botTank = TankConstructor.GetTank(name, AI.DuelistCards.GenerateCards(playerPower * power, cardIds.ToArray()));
				// Bots alternate teams starting with team 1: five bots put three on team 1 and two
				// on team 0, which with the player makes three a side.
				botTank.TankController.SetTeam(botIndex % 2 == 0 ? 1 : 0);
				botTank.TankController.SetName(name);
                botTank.TankRenderer.Init(botTank.TankController.Team);
				GameInfo.AddTank(botTank);
				AI.TankDuelist botDuelist = botTank.gameObject.AddComponent<AI.TankDuelist>();
				botDuelist.Init(botTank, mapInfo.Navigation, power / 2);
				botIndex++;
			}
			
			//Init resp
			RespController respController = gameObject.AddComponent<RespController>();
			respController.Init(mapInfo);

			//Init vision controllers
			VisibilityController.Reset();
			VisibilityController.Start(GameInfo.Tanks);

			//Init player controllers
			PlayerVisionController playerVisionController = gameObject.AddComponent<PlayerVisionController>();
			playerVisionController.Init(playerTank);
			PlayerCamera playerCamera = Instantiate(Resources.Load<PlayerCamera>("PlayerCamera"));
			playerCamera.Show(playerTank.transform, 0);

			//Init Fight UI
			FightUI fightUi = (new GameObject("FightUI")).AddComponent<FightUI>();
			fightUi.Init(playerTank);

			yield return null;
			Time.timeScale = 1;
			PlayerStatistics.Add(PlayerStatistics.ParamType.GameStart, 1);
			LoadLevel.Hide();
		}

		private void OnDestroy()
		{
			SavePrefs.Save();
		}
	}
}
