/*
 * A timed mine on a team. The Init overload taking position, health, lifetime, damage and sender
 * places it and tints it by whether its team is the player's. Each frame counts the lifetime down,
 * and the mine dies once it goes below zero; the first enemy to touch it takes the damage,
 * credited to the sender's controller, then the mine explodes and dies. Dying destroys the game
 * object.
 */
using System;
using System.Linq;
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	public class MineObject : DestroyableObject {
		[SerializeField]
		Color friendlyColor;
		[SerializeField]
		Color enemyColor;
		[SerializeField]
		ExplosionController.ExplosionType explosionType;

		Material animatedMaterial;

		float time;
		float damage;
		TankObject sender;

		public override void Init()
		{
			animatedMaterial = GetComponentInChildren<MeshRenderer>().material;
			// The tint is chosen here from Team, so SetTeam has to come before Init for the colour
			// to match.
			animatedMaterial.SetColor(
				"_Color", Team == GameInfo.PlayerTank.TankController.Team ? friendlyColor : enemyColor);
			base.Init();
		}

		public void Init(Vector3 position, Vector3 angle, float health, float time, float damage, TankObject sender)
		{
			maxHealth = health;
			this.time = time;
			this.damage = damage;
			this.sender = sender;
			Place(position, angle);
			Init();
		}

		private void Update()
		{
			time -= Time.deltaTime;
			if (IsActive && time < 0)
				Die(null);
		}

		public override void Die(DestroyableObject from)
		{
			base.Die(from);
			Destroy(gameObject);
		}

		private void OnTriggerEnter(Collider collider)
		{
			DestroyableObject target = collider.gameObject.GetComponent<DestroyableObject>();
			if (target == null)
			{
				DestroyableObjectCollider doc = collider.gameObject.GetComponent<DestroyableObjectCollider>();
				if (doc != null)
					target = doc.Object;
			}
			// Allies pass over harmlessly, and a mine that has gone off takes no one else. Die
			// receives the victim, not the sender, as the killer.
			if (IsActive && target != null && target.Team != Team)
			{
				target.Hit(damage, sender.TankController);
				ExplosionController.Show(explosionType, transform.position);
				Die(target);
			}
		}
	}
}
