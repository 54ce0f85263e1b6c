using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	/// <summary>
	/// Timed zone that heals active same-team objects standing in its trigger, crediting the
	/// sender.
	/// </summary>
	public class HealSpotObject : DestroyableObject {
		[SerializeField]
		Vector2 animationSpeed;
		[SerializeField]
		Color friendlyColor;
		[SerializeField]
		Color enemyColor;

		Material animatedMaterial;

		List<DestroyableObject> healTargets = new List<DestroyableObject>();
		float time;
		float healPerSecond;
		TankObject sender;

		Vector2 materialOffset;

		public override void Init()
		{
			// Material tinted by whether the zone's team matches the player's, so the team must be
			// set before Init.
			animatedMaterial = GetComponentInChildren<MeshRenderer>().material;
			animatedMaterial.SetColor(
				"_Color", Team == GameInfo.PlayerTank.TankController.Team ? friendlyColor : enemyColor);
			healTargets.Clear();
			materialOffset = Vector2.zero;
			base.Init();
		}

		/// <summary>
		/// Sets duration and heal rate before Place and Init. The range value is not used here.
		/// </summary>
		public void Init(Vector3 position, Vector3 angle, float health, float time, float healPerSecond, float range, TankObject sender)
		{
			maxHealth = health;
			this.time = time;
			this.healPerSecond = healPerSecond;
			this.sender = sender;
			Place(position, angle);
			Init();
		}

		private void Update()
		{
			if (IsActive)
			{
				// Healing scales with frame time: 10 per second over a 0.02 s frame heals 0.2. A target
				// listed once per collider inside is healed once, at its first place in the list.
				for (int i = 0; i < healTargets.Count; i++)
				{
					if (healTargets[i].IsActive && healTargets.IndexOf(healTargets[i]) == i)
						healTargets[i].Heal(healPerSecond * Time.deltaTime, sender.TankController, false);
				}
			}
			// The animation and countdown keep running after death until the object is destroyed.
			materialOffset += animationSpeed * Time.deltaTime;
			animatedMaterial.mainTextureOffset = materialOffset;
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
			// Only the zone's own team is collected; one tank with two colliders is listed twice,
			// once per collider, so leaving with one of them keeps it listed.
			if (target != null && target.Team == Team)
				healTargets.Add(target);
		}

		private void OnTriggerExit(Collider collider)
		{
			DestroyableObject target = collider.gameObject.GetComponent<DestroyableObject>();
			if (target == null)
			{
				DestroyableObjectCollider doc = collider.gameObject.GetComponent<DestroyableObjectCollider>();
				if (doc != null)
					target = doc.Object;
			}
			// Remove drops one entry per exit, matching one add per entry.
			if (target != null && healTargets.Contains(target))
				healTargets.Remove(target);
		}
    }
}
