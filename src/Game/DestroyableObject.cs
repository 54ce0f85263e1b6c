/*
 * Base for anything with health and a team: Place sets the spawn pose, Init restores full health
 * and activates it, Hit lowers health and calls Die at zero, and Heal raises it. OnInit, OnHit and
 * OnDie let other code follow these changes. Hit and Heal do nothing while inactive, so after Die
 * the object needs Init again.
 */
using System.Linq;
using UnityEngine;
using Default.Utils;

namespace Game {
	public class DestroyableObject : MonoBehaviour {

		public Event<DestroyableObject, DestroyableObject, float> OnHit = 
			new Event<DestroyableObject, DestroyableObject, float>();
		public Event<DestroyableObject, DestroyableObject> OnDie = 
			new Event<DestroyableObject, DestroyableObject>();
		public Event<DestroyableObject> OnInit =
			new Event<DestroyableObject>();



		[SerializeField]
		protected float maxHealth = 1;
		protected float health = 1;

		protected int team = -1;

		protected Vector3 initPosition;
		protected Vector3 initAngle;
		protected bool initialized = false;
		protected bool positionInitialized = false;

		protected bool isActive = false;

		protected string name = null;



		public float Health {
			get {
				return health;
			}
		}

		/// <summary>
		/// Fraction of maxHealth left, e.g. 30 of 120 gives 0.25; it can exceed 1 after a Heal with
		/// owerHealth set.
		/// </summary>
		public float HealthAmount {
			get {
				return health / maxHealth;
			}
		}

		public bool IsActive {
			get {
				return isActive;
			}
		}

		public int Team {
			get {
				return team;
			}
		}

		public virtual Vector3 Center {
			get {
				return transform.position;
			}
		}

		public string Name {
			get {
				return name;
			}
		}



		public virtual void Place(Vector3 position, Vector3 angle)
		{
			initPosition = position;
			initAngle = angle;
			transform.position = initPosition;
			transform.eulerAngles = initAngle;
			positionInitialized = true;
		}

		public virtual void SetTeam(int teamIndex)
		{
			team = teamIndex;
		}

		public virtual void SetName(string name)
		{
			this.name = name;
		}

		public virtual void Place(Transform place)
		{
			Place(place.position, place.eulerAngles);
		}

		/// <summary>
		/// The first call saves the spawn pose, from Place if it ran, else the current transform;
		/// later calls move back to it. OnInit fires before health is reset, so listeners still see
		/// the old health.
		/// </summary>
		public virtual void Init()
		{
			if (initialized)
			{
				transform.position = initPosition;
				transform.eulerAngles = initAngle;
			}
			else
			{
				if (!positionInitialized)
				{
					initPosition = transform.position;
					initAngle = transform.eulerAngles;
				}
				initialized = true;
			}

			OnInit.Invoke(this);

			health = maxHealth;
			isActive = true;
		}

		public virtual void Hit(float damage, DestroyableObject from)
		{
			if (!isActive)
				return;
			// Health is clamped at zero before OnHit fires, but listeners get the full damage: 10
			// damage on 4 health reports 10 and leaves 0.
			health -= damage;
			if (health <= 0)
				health = 0;
			OnHit.Invoke(this, from, damage);
			if (health <= 0)
				Die(from);
		}

		public virtual void Die(DestroyableObject from)
		{
			isActive = false;
			OnDie.Invoke(this, from);
		}

		public virtual void Heal(float heal, DestroyableObject from, bool owerHealth = false)
		{
			if (!isActive)
				return;
			health += heal;
			if (!owerHealth && health > maxHealth)
				health = maxHealth;
		}
	}
}
