using UnityEngine;

namespace Game {
	/// <summary>
	/// Holds one pickup (its child): shows it, hides it when collected and brings it back after
	/// respawnDelay seconds of game time.
	/// </summary>
	public class CollectablePlace : MonoBehaviour {
		[SerializeField]
		float respawnDelay = 20;

		CollectableObject item;
		float timeLeft = -1;

		public bool IsReady { get { return item != null && item.gameObject.activeSelf; } }

		public void Init()
		{
			if (item == null)
			{
				item = GetComponentInChildren<CollectableObject>(true);
				if (item == null)
					return;
				item.OnCollect.AddListener(OnCollect);
			}
			timeLeft = -1;
			item.Show();
		}

		void OnCollect(CollectableObject collected)
		{
			item.Hide();
			timeLeft = respawnDelay;
		}

		void Update()
		{
			if (timeLeft < 0)
				return;
			timeLeft -= Time.deltaTime;
			if (timeLeft < 0)
				item.Show();
		}
	}
}
