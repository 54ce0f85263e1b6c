/*
 * Builds the hangar tank model from cards: Create makes a GameObject with a TankRenderer, equips
 * each given card and subscribes EquipCard to PlayerInfo.PlayerCards.OnCardsChange. EquipCard
 * swaps the chassis, tower or weapons by instantiating the card's prefab and reparenting the other
 * parts onto it: chassis under this object, tower on chassis.TowerPlace, one weapon per tower
 * WeaponPlace. Parts can arrive in any order, each case attaching to whatever already exists.
 * tankRenderer.Init runs after every swap, and OnDestroy removes the listener.
 */
using System.Collections.Generic;
using Game.Tank;
using UnityEngine;

public class HangarTank : MonoBehaviour {
  private ChassisObject chassis;
  private TowerObject tower;
  /// <summary>
  /// One weapon object per tower weapon slot; with no tower it holds a single weapon.
  /// </summary>
  private WeaponObject[] weapon;

  private TankRenderer tankRenderer;

  private bool initialized;

  public static HangarTank Create(List<Card> cards) {
    var go = new GameObject("Tank");
    var tank = go.AddComponent<HangarTank>();
    tank.tankRenderer = tank.gameObject.AddComponent<TankRenderer>();
    tank.Init(cards);
    return tank;
  }

  private void Init(List<Card> cards) {
    for (int i = 0; i < cards.Count; i++) {
      EquipCard(cards[i]);
    }

    if (!initialized) {
      PlayerInfo.PlayerCards.OnCardsChange.AddListener(EquipCard);
      initialized = true;
    }
  }

  public void EquipCard(Card card) {
    // Only equipped cards change the model, so change events for other cards do nothing.
    if (!PlayerInfo.PlayerCards.Equipped.Contains(card)) {
      return;
    }

    switch (card.CardBase.Type) {
      case CardBase.CardType.Chassis: {
        var newChassis = Instantiate(((ChassisCardBase) card.CardBase).ChassisObject);

        // The tower is moved onto the new chassis before the old chassis is destroyed, since
        // destroying a GameObject also destroys its children.
        if (tower != null) {
          tower.transform.SetParent(newChassis.TowerPlace);
          tower.transform.localPosition = Vector3.zero;
          tower.transform.localEulerAngles = Vector3.zero;
        }

        if (chassis != null) {
          Destroy(chassis.gameObject);
        }

        chassis = newChassis;
        chassis.transform.SetParent(transform);
        chassis.transform.localPosition = Vector3.zero;
        chassis.transform.localEulerAngles = Vector3.zero;

        tankRenderer.Init();
        break;
      }
      case CardBase.CardType.Tower: {
        var newTower = Instantiate(((TowerCardBase) card.CardBase).TowerObject);
        if (weapon != null) {
          // Weapons are resized to the new tower's slot count: extra slots get copies of the first
          // weapon, surplus ones are destroyed; with 1 weapon and 3 places, entries 1 and 2 are
          // clones of weapon[0].
          if (weapon.Length != newTower.WeaponPlace.Length) {
            var newWeapons = new WeaponObject[newTower.WeaponPlace.Length];
            // Runs to the larger of the two lengths so it can both fill new slots and reach
            // surplus old weapons.
            for (int i = 0; i < weapon.Length || i < newWeapons.Length; i++) {
              if (i >= weapon.Length) {
                newWeapons[i] = Instantiate(weapon[0]);
              }
              else if (i >= newWeapons.Length) {
                Destroy(weapon[i].gameObject);
              }
              else {
                newWeapons[i] = weapon[i];
              }
            }

            weapon = newWeapons;
          }

          for (int i = 0; i < weapon.Length; i++) {
            weapon[i].transform.SetParent(newTower.WeaponPlace[i]);
            weapon[i].transform.localPosition = Vector3.zero;
            weapon[i].transform.localEulerAngles = Vector3.zero;
            weapon[i].transform.localScale = Vector3.one;
          }
        }

        if (tower != null) {
          Destroy(tower.gameObject);
        }

        tower = newTower;

        if (chassis != null) {
          tower.transform.SetParent(chassis.TowerPlace);
          tower.transform.localPosition = Vector3.zero;
          tower.transform.localEulerAngles = Vector3.zero;
        }

        tankRenderer.Init();
        break;
      }
      case CardBase.CardType.Weapon: {
        // Without a tower there are no slots, so one weapon is made and stays at the scene root
        // until a later Tower card resizes and attaches it.
        var len = tower == null ? 1 : tower.WeaponPlace.Length;
        var newWeapons = new WeaponObject[len];
        for (int i = 0; i < newWeapons.Length; i++) {
          newWeapons[i] = Instantiate(((WeaponCardBase) card.CardBase).WeaponObject);
        }

        // Old weapons are destroyed rather than reused, because every slot gets a fresh instance
        // of the new card's prefab.
        if (weapon != null) {
          for (int i = 0; i < weapon.Length; i++) {
            Destroy(weapon[i].gameObject);
          }
        }

        weapon = newWeapons;

        if (tower != null) {
          for (int i = 0; i < weapon.Length; i++) {
            weapon[i].transform.SetParent(tower.WeaponPlace[i]);
            weapon[i].transform.localPosition = Vector3.zero;
            weapon[i].transform.localEulerAngles = Vector3.zero;
            weapon[i].transform.localScale = Vector3.one;
          }
        }

        tankRenderer.Init();
        break;
      }
    }
  }

  private void OnDestroy() {
    if (initialized) {
      PlayerInfo.PlayerCards.OnCardsChange.RemoveListener(EquipCard);
    }
  }
}
