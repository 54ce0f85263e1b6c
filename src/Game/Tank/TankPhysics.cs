/*
 * Drives a tank's Rigidbody from a per-frame direction vector. Init configures the body from the
 * tank's parameters and must run before Move or SynchPosition. Move then shifts and turns the body
 * and passes the same speed-scaled step to each wheel object, so the track visuals follow the
 * hull.
 */
using UnityEngine;

namespace Game.Tank
{
	/// <summary>
	/// Physical presentation of tank.
	/// </summary>
	public class TankPhysics : MonoBehaviour
	{
		Rigidbody rigidbody;

		TankConstructor.TankObject tank;

		bool wheelsExist;

		public void Init(TankConstructor.TankObject tank)
		{
			this.tank = tank;
			rigidbody = GetComponent<Rigidbody>();
			if (rigidbody == null)
				rigidbody = gameObject.AddComponent<Rigidbody>();
			rigidbody.mass = tank.TankParams[TankParams.ParamType.Mass];
			rigidbody.drag = 0.1f;
			rigidbody.angularDrag = 0.2f;
			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
			rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
			// Only yaw and horizontal motion stay free, so the tank remains upright at a fixed
			// height.
			rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;

			// Checked once here so that Move can skip the wheel loop when the chassis has no wheel
			// array.
			wheelsExist = tank.ChassisObject.Wheels != null;
		}

		public void Move(Vector3 delta) {
			// The step is delta times Speed. For example, delta (0.01, 0, 0) with Speed 5 moves
			// the body 0.05 units.
			rigidbody.MovePosition(rigidbody.position + delta * tank.TankParams[TankParams.ParamType.Speed]);
			// This guard matters because LookRotation needs a non-zero direction.
			if (delta.sqrMagnitude > 0) {
				// The turn blend grows with the squared step length and never drops below 0.03. A
				// step of length 0.01 gives 0.0001 × 450 = 0.045, so small inputs turn the hull
				// slowly.
				float rotationSpeed = delta.sqrMagnitude * 450;
				if (rotationSpeed < 0.03f)
				{
					rotationSpeed = 0.03f;
				}
					rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, Quaternion.LookRotation(delta), rotationSpeed));
			}
			if (wheelsExist) {
				Vector3 distance = delta * tank.TankParams[TankParams.ParamType.Speed];
				for (int i = 0; i < tank.ChassisObject.Wheels.Length; i++)
					tank.ChassisObject.Wheels[i].Move(distance);
			}
		}

		public void SynchPosition(Vector3 position) {
			// Assigning the position directly teleports the body instead of moving it through the
			// physics step.
			rigidbody.position = position;
		}
	}
}
