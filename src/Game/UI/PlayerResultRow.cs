/*
 * Fills one row of the game-over table with a tank's name, kills, damage and deaths, each looked
 * up in GameInfo by the tank's controller.
 */
using UnityEngine;
using Default.Utils;
using Game.Tank;
using static Game.Tank.TankConstructor;
using UnityEngine.UI;

namespace Game.UI
{
    public class PlayerResultRow : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Image field;
        [SerializeField] private UnityEngine.UI.Image icon;
        [SerializeField] private Text name;
        [SerializeField] private Text kill;
        [SerializeField] private Text damage;
        [SerializeField] private Text death;

        public void Show(TankObject tank)
        {
            name.text = tank.TankController.Name;
            kill.text = GameInfo.Kills[tank.TankController].ToString();
            // Damage is a fractional value shown with no decimals: 123.6 shows as "124".
            damage.text = GameInfo.DamageDone[tank.TankController].ToString("F0");
            death.text = GameInfo.Deaths[tank.TankController].ToString();
        }
    }
}
