/*
 * Follows a target on the ground plane, each frame moving halfway from its last position toward
 * the target, with height pinned at groundY.
 */
using UnityEngine;

namespace Game {
	public class PlayerCamera : MonoBehaviour {
		Transform target;
		Vector3 position;
		float groundY;

		public void Show(Transform target, float groundY)
		{
			this.target = target;
			this.groundY = groundY;
			position = target.position;
			Refresh();
		}

		void Update() {
			Refresh();
		}

		void Refresh() 
		{
			position = position * 0.5f + target.position * 0.5f;
			position.y = groundY;
			transform.position = position;
		}
	}
}
