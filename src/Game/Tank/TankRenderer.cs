/*
 * Switches every child Renderer found at Init on or off together. The visible flag makes repeated
 * Show or Hide calls no-ops.
 */
using UnityEngine;

namespace Game.Tank
{
	public class TankRenderer : MonoBehaviour
	{
		private Renderer[] renderers;

		private bool visible;

		public void Init(int teamId = 0)
		{
			// Renderers added under this object after Init are not collected, so Show and Hide
			// will not affect them.
			renderers = GetComponentsInChildren<Renderer>();
			visible = true;
		}

		public void Show()
		{
			if (visible) return;
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = true;
			}
			visible = true;
		}

		public void Hide()
		{
			if (!visible) return;
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = false;
			}
			visible = false;
		}
	}
}
