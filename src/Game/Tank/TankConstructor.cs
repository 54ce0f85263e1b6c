/*
 * Assembles a tank GameObject from a list of cards. GetTank sorts the cards by type and
 * instantiates the chassis model. It mounts the tower at the chassis's TowerPlace and puts one
 * weapon model on each of the tower's WeaponPlace points. It then looks up weapon data by ID,
 * builds TankParams from all the cards, and adds and initialises the physics, weapon and control
 * components. The returned TankObject holds references to these parts so the other components can
 * reach them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tank
{
    public static class TankConstructor
    {
        public static TankObject GetTank(string name, List<Card> cards)
        {
            TankObject tank = new GameObject(name).AddComponent<TankObject>();


            ChassisCardBase chassisCard = null;
            TowerCardBase towerCard = null;
            WeaponCardBase weaponCard = null;
            List<ActionWeaponCardBase> aWeaponCards = new List<ActionWeaponCardBase>();
            List<PassiveCardBase> passiveCards = new List<PassiveCardBase>();

            // Cards with no CardBase are skipped. For chassis, tower and weapon, the last card of
            // that type wins, while all action weapon and passive cards are kept.
            for (int i = 0; i < cards.Count; i++)
            {
                var card = cards[i].CardBase;
                if (card == null)
                    continue;
                switch (card.Type)
                {
                    case CardBase.CardType.Chassis:
                        chassisCard = (ChassisCardBase)card;
                        break;
                    case CardBase.CardType.Tower:
                        towerCard = (TowerCardBase)card;
                        break;
                    case CardBase.CardType.Weapon:
                        weaponCard = (WeaponCardBase)card;
                        break;
                    case CardBase.CardType.ActionWeapon:
                        aWeaponCards.Add((ActionWeaponCardBase)card);
                        break;
                    case CardBase.CardType.Passive:
                        passiveCards.Add((PassiveCardBase)card);
                        break;
                }
            }

            // Requires a chassis, a tower and a weapon card among the cards, since each one is
            // used here without a check.
            tank.ChassisObject = Object.Instantiate(chassisCard.ChassisObject, tank.transform);
            tank.ChassisObject.transform.localPosition = Vector3.zero;
            tank.ChassisObject.transform.localEulerAngles = Vector3.zero;

            tank.TowerObject = Object.Instantiate(towerCard.TowerObject, tank.ChassisObject.TowerPlace);
            tank.TowerObject.transform.localPosition = Vector3.zero;
            tank.TowerObject.transform.localEulerAngles = Vector3.zero;

            // A tower with three WeaponPlace points gets three copies of the same weapon model.
            // Local position, rotation and scale are reset so each copy sits exactly on its point.
            tank.WeaponObject = new WeaponObject[tank.TowerObject.WeaponPlace.Length];
            for (int i = 0; i < tank.WeaponObject.Length; i++)
            {
                tank.WeaponObject[i] = Object.Instantiate(weaponCard.WeaponObject, tank.TowerObject.WeaponPlace[i]);
                tank.WeaponObject[i].transform.localPosition = Vector3.zero;
                tank.WeaponObject[i].transform.localEulerAngles = Vector3.zero;
                tank.WeaponObject[i].transform.localScale = Vector3.one;

            }
            tank.Weapon = Data.WeaponList.GetWeapon(weaponCard.WeaponID);
            // One ActionWeapon entry per action weapon card, in card order, looked up by its ID.
            tank.ActionWeapons = new ActionWeapon[aWeaponCards.Count];
            for (int i = 0; i < aWeaponCards.Count; i++)
            {
                tank.ActionWeapons[i] = Data.WeaponList.GetActionWeapon(aWeaponCards[i].ActionWeaponID);
            }

            // TankParams must exist before SetTank below, which reads Health from it into
            // maxHealth.
            tank.TankParams = new TankParams(cards);


            // Components are added only after the fields they read are set. WeaponController is
            // assigned before TankController, whose Init subscribes to its events.
            tank.TankPhysics = tank.gameObject.AddComponent<TankPhysics>();
            tank.TankPhysics.Init(tank);

            tank.WeaponController = tank.gameObject.AddComponent<WeaponController>();
            tank.WeaponController.Init(tank);

            tank.TankController = tank.gameObject.AddComponent<TankController>();
            tank.TankController.SetTank(tank);

            tank.TankRenderer = tank.gameObject.AddComponent<TankRenderer>();

            // Layer 10 is set on the root object only. Bullets include layer 10 in their hit mask.
            tank.gameObject.layer = 10;

            return tank;
        }


        public class TankObject : MonoBehaviour
        {
            public ChassisObject ChassisObject; 
            public TowerObject TowerObject;
            public WeaponObject[] WeaponObject;
            public Weapon Weapon;
            public ActionWeapon[] ActionWeapons;

            public TankParams TankParams;

            public TankController TankController;
            public TankPhysics TankPhysics;
            public WeaponController WeaponController;
            public TankRenderer TankRenderer;
        }
    }
}
