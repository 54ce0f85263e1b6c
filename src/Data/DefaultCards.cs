/*
 * Finds the first catalogue card of the given type and builds a Card from its ID and first
 * available rarity, or returns null when none matches.
 */
using UnityEngine;

namespace Data
{
	public static class DefaultCards
	{
		public static Card Get(CardBase.CardType type)
		{
			string[] names = CardList.GetCardNames();

			for (int i = 0; i < names.Length; i++) {
				CardBase card = CardList.GetCard(names[i]);
				if (card.Type == type)
				{
					return new Card()
					{
						ID = card.ID,
						Rare = card.AvailableRare[0],
					};
				}
			}

			return null;
		}
	}
}
