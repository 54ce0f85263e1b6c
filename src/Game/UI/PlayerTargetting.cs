/*
 * Chooses the player's weapon target in two ways: by clicking a tank the player's team can see,
 * or, when autotarget is on, by picking the best visible tank in range. The timer lockAutotarget
 * holds back auto-targeting for 5 seconds after a manual pick and 1.5 seconds after an automatic
 * one. A target is dropped when it becomes inactive, moves beyond 1.2 times weapon range, or is no
 * longer seen by the team. The static counters are reset in Init and reported by the game-over
 * analytics.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Game.Tank;
using static Game.Tank.TankConstructor;
using TankController = Game.Tank.TankController;

namespace Game.UI
{
    public class PlayerTargetting : MonoBehaviour, IPointerClickHandler
    {
        public static int targetSelected;
        public static int clicks = 0;

        [SerializeField] private TargetLocker3D targetLocker;

        private TankObject tank;

        private DestroyableObject currentTarget;
        private bool autotarget;
        private float lockAutotarget;

        private float autoTargetDistance;

        public void Init(TankObject tank, bool autotarget)
        {
            this.tank = tank;
            this.autotarget = autotarget;
            // The locker is given a scatter getter from the weapon controller.
            targetLocker.Init(tank.WeaponController.GetScatter);
            targetLocker.InstantHide();

            lockAutotarget = 0;

            // Auto-targeting range is fixed to the weapon range when Init runs.
            autoTargetDistance = tank.Weapon.Range;

            clicks = 0;
            targetSelected = 0;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored while the player's tank is inactive, and then are not counted
            // either.
            if(!tank.TankController.IsActive)
                return;

            var ray = Camera.main.ScreenPointToRay(eventData.position);
            RaycastHit hit;
            DestroyableObject clickedDestroyable = null;
            clicks++;
            // The ray is limited to 100 units and a layer mask.
            if (Physics.Raycast(ray, out hit, 100f, 2048))
            {
                DestroyableObjectCollider col = hit.collider.GetComponent<DestroyableObjectCollider>();
                if (col != null)
                    clickedDestroyable = col.Object;
            }

            if (clickedDestroyable != null)
            {
                // A clicked object becomes the target only if it is a tank in the team's visible
                // list. Other clicks leave the current target unchanged.
                var collection = VisibilityController.GetTeamVisible(tank.TankController.Team);
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].TankController == clickedDestroyable)
                    {
                        SelectTarget(clickedDestroyable);
                        lockAutotarget = 5f;
                        targetSelected++;
                        return;
                    }
                }
            }
        }

        private void SelectTarget(DestroyableObject target)
        {
            currentTarget = target;
            if (target != null)
            {
                tank.WeaponController.SetTarget(target.transform);
                targetLocker.Show(target);
            }
            else
            {
                tank.WeaponController.SetTarget(null);
                targetLocker.Hide();
            }
        }

        private void Update()
        {
            lockAutotarget -= Time.deltaTime;

            if (currentTarget != null)
            {
                // Dropping a target at 1.2 times range, but acquiring only within range, keeps a
                // target near the edge from being selected and dropped repeatedly.
                if (!currentTarget.IsActive || (currentTarget.transform.position - tank.TankController.Center).magnitude > autoTargetDistance * 1.2f)
                {
                    if(!currentTarget.IsActive)
                        lockAutotarget = 0f;

                    SelectTarget(null);
                }
                else
                {
                    TankController target = currentTarget as TankController;
                    if (target != null)
                    {
                        bool contain = false;
                        var collection = VisibilityController.GetTeamVisible(tank.TankController.Team);
                        for (int i = 0; i < collection.Count; i++)
                        {
                            if (collection[i].TankController == target)
                            {
                                contain = true;
                                break;
                            }
                        }

                        // Loss of sight is checked only for tank targets.
                        if (!contain)
                            SelectTarget(null);
                    }
                }
            }

            // Runs after the checks above, so a target dropped this frame can be replaced at once
            // when no lock remains.
            if (currentTarget == null && autotarget && lockAutotarget <= 0f)
            {
                var collection = VisibilityController.GetTeamVisible(tank.TankController.Team);
                if (collection.Count > 0)
                {
                    float bestScore = 10000f;
                    int targetIndex = -1;
                    for (int i = 0; i < collection.Count; i++)
                    {
                        if(!collection[i].TankController.IsActive)
                            continue;

                        Vector3 deltaPos = collection[i].TankController.Center - tank.TankController.Center;
                        float dist = deltaPos.magnitude;
                        if (dist > autoTargetDistance)
                            continue;

                        Vector3 aimer = tank.WeaponController.GetTargetPosition() - tank.TankController.Center;
                        // The dot product of the two unit vectors lies between -1 and 1, so the
                        // distance is multiplied by 1 to 3 depending on angle. A tank 40 units
                        // straight along the aim scores 40, and one 20 units directly behind
                        // scores 60, so the first wins.
                        float score = dist * (2f - Vector3.Dot(deltaPos.normalized, aimer.normalized));
                        if (score < bestScore)
                        {
                            bestScore = score;
                            targetIndex = i;
                        }
                    }

                    if (targetIndex >= 0)
                    {
                        SelectTarget(collection[targetIndex].TankController);
                        // A short lock after an automatic pick, so another auto pick waits 1.5
                        // seconds if this target is dropped.
                        lockAutotarget = 1.5f;
                    }
                }
            }
        }
    }
}
