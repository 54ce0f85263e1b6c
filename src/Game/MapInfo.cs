/*
 * Holds a map's spawn points and navigation, built on the first query: each child of
 * respPointsParent is one team, and its children are that team's spawn points. That first query
 * also activates both objects and Inits every CollectablePlace under collectableParent. Navigation
 * is returned without running this setup.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game {
	public class MapInfo : MonoBehaviour {
		public AI.StaticNavigation Navigation {
			get {
				return navigation;
			}
		}
		

		[SerializeField]
		Transform respPointsParent;
		[SerializeField]
		AI.StaticNavigation navigation;
		[SerializeField]
        Transform collectableParent;
		
		bool initialized = false;
		Transform[][] respPoints = null;

        CollectablePlace[] collectablePlaces;

		void Init()
		{
			if (initialized)
				return;

			respPointsParent.gameObject.SetActive(true);
			navigation.gameObject.SetActive(true);

			respPoints = new Transform[respPointsParent.childCount][];
			for (int i = 0; i < respPoints.Length; i++)
			{
				Transform team = respPointsParent.GetChild(i);
				respPoints[i] = new Transform[team.childCount];
				for (int j = 0; j < respPoints[i].Length; j++)
					respPoints[i][j] = team.GetChild(j);
			}

            collectablePlaces = collectableParent.GetComponentsInChildren<CollectablePlace>();
            for (int i = 0; i < collectablePlaces.Length; i++)
                collectablePlaces[i].Init();

			initialized = true;
		}

		public int GetTeamsCount()
		{
			Init();
			return respPoints.Length;
		}

		public Transform[] GetRespPoints(int team)
		{
			Init();
			// An out-of-range team gets null instead of an exception.
			if (team < 0 || team >= respPoints.Length)
				return null;
			return respPoints[team];
		}
	}
}
