using UnityEngine;

namespace Game.Tank
{
	/// <summary>
	/// A chassis part that reacts to the tank's movement (track scrolling).
	/// </summary>
	public interface IWheels
	{
		void Move(Vector3 delta);
	}
}
