/*
 * Base for pickups: a trigger contact resolves a tank from the collider, calls the subclass's
 * Collect on it, then raises OnCollect with this pickup. Show and Hide only toggle the game
 * object's active state.
 */
using System;
using UnityEngine;
using static Game.Tank.TankConstructor;
using Default.Utils;

namespace Game {
	public abstract class CollectableObject : MonoBehaviour {
		public Event<CollectableObject> OnCollect = new Event<CollectableObject>();
		public abstract void Collect(TankObject tank);

		private void OnTriggerEnter(Collider collider)
		{
			TankObject tank = CheckCollider(collider);
			if (tank == null)
				return;
			Collect(tank);
			OnCollect.Invoke(this);
		}

		/// <summary>
		/// Looks on the collider itself first, then through a DestroyableObjectCollider to its
		/// owner; any other collider yields null, so OnTriggerEnter does nothing.
		/// </summary>
		protected virtual TankObject CheckCollider(Collider collider)
		{
			TankObject tank = collider.GetComponent<TankObject>();
			if (tank != null)
				return tank;

			DestroyableObjectCollider doCollider = collider.GetComponent<DestroyableObjectCollider>();
			if (doCollider != null && doCollider.Object != null)
				return doCollider.Object.GetComponent<TankObject>();

			return null;
		}

		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
