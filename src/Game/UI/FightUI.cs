/*
 * Builds the battle HUD around the player's tank. It instantiates the movement, button, health,
 * aiming and score prefabs from Resources, feeds the joystick direction into the tank controller,
 * and subscribes to death, respawn and kill events. The death and kill messages are created on
 * first use and then reused. The score counter receives the round time and ShowGameOver as its
 * callback.
 */
using Hangar;
using UnityEngine;
using Game.Tank;

namespace Game.UI
{
	/// <summary>
	/// Init UI of fight.
	/// </summary>
	public class FightUI : MonoBehaviour
	{
		/// <summary>
		/// The round length handed to the score counter.
		/// </summary>
		const float roundTime = 240;

		TankConstructor.TankObject playerTank;

		DeathMessage deathMessage;
		KillMessage killMessage;

		public void Init(TankConstructor.TankObject playerTank)
		{
            this.playerTank = playerTank;

            PersMove mover = Instantiate(Resources.Load<GameObject>("MoveControll")).GetComponentInChildren<PersMove>();
			mover.Init(false);
			// The lambda reads mover.Direction on each call, so the tank follows live input rather
			// than a snapshot.
			playerTank.TankController.SetControl(() => mover.Direction);

			ButtonsField shootPanel = Instantiate(Resources.Load<GameObject>("ButtonsField")).GetComponentInChildren<ButtonsField>();
			shootPanel.Init(playerTank.WeaponController, false);
	
			HealthBarsController healthBar = Instantiate(Resources.Load<GameObject>("HealthBarsController")).GetComponentInChildren<HealthBarsController>();
			healthBar.Init(playerTank.TankController);

			PlayerTargetting aimController = Instantiate(Resources.Load<GameObject>("PlayerTargetting")).GetComponentInChildren<PlayerTargetting>();
			aimController.Init(playerTank, true);

			ScoreCounter score = Instantiate(Resources.Load<GameObject>("TwoTeamsScore")).GetComponentInChildren<ScoreCounter>();
			score.Init(roundTime, ShowGameOver);

			playerTank.TankController.OnDie.AddListener(ShowDeathMessage);
			playerTank.TankController.OnInit.AddListener(OnReSpawn);
			GameInfo.OnKill.AddListener(ShowKillMessage);
		}

		private void ShowGameOver()
		{
			GameOverWindow gameOver = Instantiate(Resources.Load<GameObject>("GameOverTwoTeams")).GetComponentInChildren<GameOverWindow>();
			gameOver.Show();
		}

		private void ShowDeathMessage(DestroyableObject who, DestroyableObject from) {
			if (deathMessage == null)
				deathMessage = Instantiate(Resources.Load<GameObject>("DeathMessage")).GetComponentInChildren<DeathMessage>();
			// The killer name is null when there is no attacker, which makes DeathMessage show its
			// generic text.
			deathMessage.Show(from == null ? null : from.Name);
        }

		private void ShowKillMessage(DestroyableObject who, DestroyableObject from)
		{
			// Only kills made by the player's own tank produce a message.
			if (from != playerTank.TankController)
				return;

			if (killMessage == null)
				killMessage = Instantiate(Resources.Load<GameObject>("KillMessage")).GetComponentInChildren<KillMessage>();
			killMessage.Show(who.Name);
		}

		private void OnReSpawn(DestroyableObject who)
		{
			// On respawn, the death message fades out, but only if it was ever created.
			if (deathMessage != null)
				deathMessage.Hide();
		}
	}
}
