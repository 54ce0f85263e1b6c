/*
 * Drives a bot tank from one MonoBehaviour. Init links the tank's movement to the input field and
 * listens for hits. Update runs Think once per reaction interval and runs Drive and aiming every
 * frame. Think chooses a target, an aim offset, action weapons and a waypoint. Drive turns the
 * waypoint into stick input. The aimPoint transform is shared with the WeaponController as its
 * target and follows the target, shifted by aimError.
 */
using Game.Tank;
using UnityEngine;
using static Game.Tank.TankConstructor;

namespace Game.AI {
    /// <summary>
    /// Bot driver: picks the nearest enemy its team sees, circles it at fighting distance (or
    /// roams the map's points), aims with an error that shrinks with skill, fires when ready and in
    /// range, and uses its action weapons; it thinks every ReactionTime seconds and rests while dead.
    /// </summary>
    public class TankDuelist : MonoBehaviour {
        TankObject tank;
        StaticNavigation navigation;
        float skill;

        Vector2 input;
        Vector3 waypoint;
        bool hasWaypoint;
        float waypointTime;
        TankController target;
        Transform aimPoint;
        Vector3 aimError;
        float thinkTimer;
        bool wasHit;

        public TankController Target { get { return target; } }
        /// <summary>Seconds between decisions: 1.2 at skill 0, 0.2 at skill 1.</summary>
        public float ReactionTime { get { return Mathf.Lerp(1.2f, 0.2f, skill); } }
        /// <summary>Largest sideways aim miss in units: 3 at skill 0, none at skill 1.</summary>
        public float AimError { get { return (1f - skill) * 3f; } }

        public void Init(TankObject tank, StaticNavigation navigation, float skill)
        {
            this.tank = tank;
            this.navigation = navigation;
            // Clamped, so ReactionTime stays within 0.2 to 1.2 s and AimError within 0 to 3.
            this.skill = Mathf.Clamp01(skill);
            if (aimPoint == null)
                aimPoint = new GameObject(tank.name + "_Aim").transform;
            // The lambda reads input every time it is called, so each change Drive makes takes
            // effect.
            tank.TankController.SetControl(() => input);
            // Removing first leaves exactly one subscription when Init runs again on the same bot.
            tank.TankController.OnHit.RemoveListener(OnHit);
            tank.TankController.OnHit.AddListener(OnHit);
            // The first decision comes at a random time within one reaction interval.
            thinkTimer = Random.Range(0f, ReactionTime);
        }

        void OnHit(DestroyableObject who, DestroyableObject from, float damage)
        {
            // Only hits from another team count; a hit with no source is ignored.
            if (from != null && from.Team != tank.TankController.Team)
                wasHit = true;
        }

        void Update()
        {
            TankController me = tank.TankController;
            if (!me.IsActive)
            {
                // While the tank is inactive, all decision state is cleared, so after it becomes
                // active it picks a fresh target and waypoint.
                input = Vector2.zero;
                target = null;
                hasWaypoint = false;
                wasHit = false;
                return;
            }
            thinkTimer -= Time.deltaTime;
            if (thinkTimer <= 0)
            {
                // For example, skill 0.5 gives a decision every 0.7 s.
                thinkTimer = ReactionTime;
                Think();
            }
            Drive();
            if (target != null)
            {
                aimPoint.position = target.Center + aimError;
                // Fires only when the weapon is ready, the barrel is within 10 degrees of the aim
                // point, and the target is within Range.
                if (tank.WeaponController.GetWeaponDelay() <= 0 && Aimed() &&
                    (target.Center - me.Center).magnitude <= Range())
                    tank.WeaponController.ShootWeapon();
            }
        }

        void Think()
        {
            TankController me = tank.TankController;
            TankController nearest = null;
            float best = float.MaxValue;
            var visible = VisibilityController.GetTeamVisible(me.Team);
            for (int i = 0; i < visible.Count; i++)
            {
                TankController other = visible[i].TankController;
                float dist = (other.Center - me.Center).magnitude;
                // Inactive tanks in the list are skipped; the closest active one wins, or none.
                if (other.IsActive && dist < best)
                {
                    best = dist;
                    nearest = other;
                }
            }
            if (nearest != target)
            {
                target = nearest;
                hasWaypoint = false;
                if (target != null)
                    aimPoint.position = target.Center;
                // On a target change, the old waypoint is dropped and the aim point jumps to the
                // new target, so the weapon turns toward it at once.
                tank.WeaponController.SetTarget(target != null ? aimPoint : null);
            }
            if (target != null)
            {
                Vector3 side = Vector3.Cross(Vector3.up, target.Center - me.Center).normalized;
                // Sideways to the line of fire: at skill 0.5, AimError is 1.5, so the aim lands up
                // to 1.5 units left or right of the centre.
                aimError = side * Random.Range(-1f, 1f) * AimError;
            }

            UseActions(visible);
            // Cleared after UseActions, so the shield answers only hits since the previous
            // decision.
            wasHit = false;

            // A waypoint is renewed when there is none or it is more than 8 s old.
            if (!hasWaypoint || Time.time > waypointTime)
                ChooseWaypoint();
        }

        /// <summary>Shield when hit, mine when an enemy is close behind, heal spot under half health.</summary>
        void UseActions(System.Collections.Generic.List<TankObject> visible)
        {
            TankController me = tank.TankController;
            for (int i = 0; i < tank.ActionWeapons.Length; i++)
            {
                if (tank.WeaponController.GetActionWeaponDelay(i) > 0)
                    continue;
                bool use = false;
                switch (tank.ActionWeapons[i].Type)
                {
                    case ActionWeapon.ActionWeaponType.Shield:
                        use = wasHit;
                        break;
                    case ActionWeapon.ActionWeaponType.Mine:
                        for (int j = 0; j < visible.Count; j++)
                        {
                            Vector3 delta = visible[j].TankController.Center - me.Center;
                            // Within 15 units and behind the hull, where the dot product with its
                            // forward direction is negative.
                            if (visible[j].TankController.IsActive && delta.magnitude < 15f &&
                                Vector3.Dot(delta, tank.transform.forward) < 0)
                                use = true;
                        }
                        break;
                    case ActionWeapon.ActionWeaponType.Healspot:
                        // Below 0.5 on HealthAmount.
                        use = me.HealthAmount < 0.5f;
                        break;
                }
                if (use)
                    tank.WeaponController.UseAction(i);
            }
        }

        void ChooseWaypoint()
        {
            Vector3 from = tank.TankController.Center;
            hasWaypoint = true;
            waypointTime = Time.time + 8f;
            if (target != null)
            {
                // A point around the target at fighting distance, on this tank's side.
                float range = Range();
                Vector3 away = from - target.Center;
                // A spot between 40% and 90% of Range from the target, with away given as the
                // direction. If that returns the target's centre, the fallback is 60% of Range
                // along away, e.g. 12 units when Range is 20.
                waypoint = navigation != null ? navigation.GetRound(target.Center, range * 0.4f, range * 0.9f, away) : target.Center;
                if (waypoint == target.Center)
                    waypoint = target.Center + away.normalized * range * 0.6f;
                return;
            }
            float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            Vector3 forward = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
            // With no target, a free point 8 to 80 units away, with a random heading given as the
            // direction. If that returns the start point, the bot falls back to the navigation
            // centre, or to 10 units ahead.
            waypoint = navigation != null ? navigation.GetFreePoint(from, 8f, 80f, forward) : from;
            if (waypoint == from)
                waypoint = navigation != null && navigation.Center != null ? navigation.Center.position : from + forward * 10f;
        }

        void Drive()
        {
            Vector3 delta = waypoint - tank.TankController.Center;
            delta.y = 0;
            // Within 2 units on the ground plane it stops and drops the waypoint, so the next
            // Think picks another one.
            if (!hasWaypoint || delta.magnitude < 2f)
            {
                hasWaypoint = false;
                input = Vector2.zero;
                return;
            }
            // TankController turns input (x, y) into world (z, -x), so this is the inverse.
            Vector3 d = delta.normalized;
            // Heading along world +x gives input (0, -1); along +z it gives (1, 0).
            input = new Vector2(d.z, -d.x);
        }

        /// <summary>True when the barrel points within 10 degrees of the aim point.</summary>
        bool Aimed()
        {
            Vector3 forward = tank.TowerObject.transform.forward;
            Vector3 to = aimPoint.position - tank.TowerObject.transform.position;
            // Both vectors are flattened, so a height difference does not count toward the 10
            // degrees.
            forward.y = 0;
            to.y = 0;
            return Vector3.Angle(forward, to) < 10f;
        }

        float Range()
        {
            // The product of the weapon's base range and two range multipliers from TankParams.
            return tank.Weapon.Range * tank.TankParams.GetWeaponParam(TankParams.ParamType.Range) * tank.TankParams[TankParams.ParamType.Range];
        }

        void OnDestroy()
        {
            if (aimPoint != null)
                Destroy(aimPoint.gameObject);
        }
    }
}
