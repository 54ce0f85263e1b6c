/*
 * Links a child collider to the DestroyableObject on it or above it, found on first use and
 * cached.
 */
using System;
using UnityEngine;

namespace Game {
	public class DestroyableObjectCollider : MonoBehaviour {
		private DestroyableObject obj;
		public float Range = 1;
		public DestroyableObject Object {
			get {
				if (obj == null)
					obj = GetComponentInParent<DestroyableObject>();
				return obj;
			}
		}
	}
}
