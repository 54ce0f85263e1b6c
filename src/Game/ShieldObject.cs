/*
 * A timed shield on a team. The Init overload taking position, health, lifetime and sender places
 * it, tints its colour and emissive colour by whether its team is the player's, and restores
 * health. Each frame scrolls the texture and counts the lifetime down; when it drops below zero,
 * or whenever the shield dies, the game object is destroyed.
 */
using System.Linq;
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game {
	public class ShieldObject : DestroyableObject {
		[SerializeField]
		Vector2 animationSpeed;
		[SerializeField]
		Color friendlyColor;
		[SerializeField]
		Color enemyColor;

		Material animatedMaterial;

		float time;
		TankObject sender;

		Vector2 materialOffset = Vector2.zero;

		public override void Init()
		{
			animatedMaterial = GetComponentInChildren<MeshRenderer>().material;
			animatedMaterial.SetColor(
				"_Color", Team == GameInfo.PlayerTank.TankController.Team ? friendlyColor : enemyColor);
			animatedMaterial.SetColor(
				"_EmmissiveColor", Team == GameInfo.PlayerTank.TankController.Team ? friendlyColor : enemyColor);
			base.Init();
		}

		public void Init(Vector3 position, Vector3 angle, float health, float time, TankObject sender)
		{
			maxHealth = health;
			this.time = time;
			this.sender = sender;
			Place(position, angle);
			Init();
		}

		private void Update()
		{
			// The offset grows by animationSpeed per second: (0.5, 0) scrolls half a texture width
			// each second.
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
	}
}
