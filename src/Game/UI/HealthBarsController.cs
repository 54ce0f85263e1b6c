/*
 * Keeps a health bar for every tank except the player's and, each frame, shows or hides each bar
 * depending on whether its tank is active and is either on the player's team or in that team's
 * visible list. Init must run first. It fills the tanks and bars lists, where entry i of one
 * belongs to entry i of the other, and it sets the player that Update waits for.
 */
using System.Collections.Generic;
using Default.Utils;
using Game.Tank;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// One EnemyHealthBar per other tank, shown while that tank is alive and seen by the player's
    /// team, in its team colour.
    /// </summary>
    public class HealthBarsController : MonoBehaviour
    {
        [SerializeField] private EnemyHealthBar template;

        private TankController player;
        private readonly List<TankConstructor.TankObject> tanks = new List<TankConstructor.TankObject>();
        private readonly List<EnemyHealthBar> bars = new List<EnemyHealthBar>();

        public void Init(TankController player)
        {
            this.player = player;
            tanks.Clear();
            bars.Clear();
            bars.Add(template);
            for (int i = 0; i < GameInfo.Tanks.Count; i++)
            {
                TankController tank = GameInfo.Tanks[i].TankController;
                if (tank == player)
                    continue;
                // The index passed is tanks.Count before this tank is added, so the bar's index
                // equals the tank's index in tanks, and Refresh depends on bars[i] belonging to
                // tanks[i].
                EnemyHealthBar bar = bars.GetElementOrClone(tanks.Count);
                bar.name = "Bar_" + tank.Name;
                bar.Init();
                // Every bar starts hidden, and the Refresh at the end of Init shows the ones that
                // qualify.
                bar.InstantHide();
                tanks.Add(GameInfo.Tanks[i]);
            }
            Refresh();
        }

        private void Update()
        {
            // Update does nothing until Init has set the player.
            if (player != null)
                Refresh();
        }

        private void Refresh()
        {
            // The seen list holds only enemies, so team-mates get their bars through the Team
            // comparison instead.
            List<TankConstructor.TankObject> seen = VisibilityController.GetTeamVisible(player.Team);
            for (int i = 0; i < tanks.Count; i++)
            {
                TankController tank = tanks[i].TankController;
                bool show = tank.IsActive && (tank.Team == player.Team || seen.Contains(tanks[i]));
                // Show and Hide are called only when the wanted state differs from Active, not on
                // every frame.
                if (show && !bars[i].Active)
                    bars[i].Show(tank, null, Data.TeamColors.GetMaterial(tank.Team).color);
                else if (!show && bars[i].Active)
                    bars[i].Hide();
            }
        }
    }
}
