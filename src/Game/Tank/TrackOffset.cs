/*
 * Scrolls the texture offset of the MeshRenderer's second material in proportion to the distance
 * moved. It initializes lazily on the first Move call, which is how the tank's wheels animate.
 */
using UnityEngine;

namespace Game.Tank
{
	/// <summary>
	/// Move wheels textures.
	/// </summary>
	public class TrackOffset : MonoBehaviour, IWheels
	{
		[SerializeField]
		private Vector2 moveCoef;

		Vector2 wheelsOffset;

		Material animatedMaterial;

		bool initialized = false;

		private void Init() {
			wheelsOffset = Vector2.zero;
			// Index 1 requires the renderer to have at least two materials.
			animatedMaterial = GetComponent<MeshRenderer>().materials[1];
			initialized = true;
		}

		public void Move(Vector3 delta) {
			if (!initialized)
				Init();
			// The sign of the dot product with forward reverses the scroll when moving backward.
			// For example, with moveCoef (0, 1), a 0.2-unit step backward subtracts 0.2 from y.
			wheelsOffset += moveCoef * delta.magnitude * Mathf.Sign(Vector3.Dot(delta, transform.forward));
			animatedMaterial.mainTextureOffset = wheelsOffset;
		}
	}
}
