/*
 * Drives a tank as a DestroyableObject: it moves the tank each frame from a supplied direction
 * delegate and tracks whether it counts as visible. Standing in a layer-9 trigger stores that
 * collider as a hiding place. Firing a weapon, using an action weapon or taking a hit starts a
 * countdown during which the tank is visible anyway. SetTank must be called before Init, because
 * Init reads the tank's WeaponController.
 */
using UnityEngine;

namespace Game.Tank
{
    public class TankController : DestroyableObject
    {
        public delegate Vector2 MoveDirection();
        TankConstructor.TankObject tank;

        TankPhysics physics;
        MoveDirection moveDirection;
        float invisibleDelay = 0f;

        Collider hideCollider = null;
        public bool IsVisible
        {
            get
            {
                // The tank is visible when inactive, when outside any hiding trigger, or while the
                // countdown is positive. The countdown keeps falling below zero, which has the
                // same effect as zero.
                return !isActive || hideCollider == null || invisibleDelay > 0;
            }
        }
        public Collider HideCollider { get { return hideCollider; } }

        public override void Init()
        {
            if (!initialized)
            {
                physics = GetComponent<TankPhysics>();

                // Listener registration is skipped once initialized is true, while the reset after
                // this block runs on every Init.
                tank.WeaponController.OnWeaponShoot.AddListener(
                    (DestroyableObject obj, Weapon weapon) =>
                    {
                        invisibleDelay = weapon.InvisibleDelay;
                    }
                );
                tank.WeaponController.OnActionWeaponUse.AddListener(
                    (DestroyableObject obj, ActionWeapon weapon) =>
                    {
                        invisibleDelay = weapon.InvisibleDelay;
                    }
                );
            }
            hideCollider = null;
            invisibleDelay = 0f;
            base.Init();
            tank.WeaponController.ResetTarget();
        }
        /// <summary>Назначить контроллеру управляемый танк</summary>
        public void SetTank(TankConstructor.TankObject tank)
        {
            this.tank = tank;
            maxHealth = tank.TankParams[TankParams.ParamType.Health];
        }
        /// <summary>Передать команду управления контроллеру</summary>
        public void SetControl(MoveDirection moveDirection)
        {
            this.moveDirection = moveDirection;
        }

        void Update()
        {
            // The countdown and bonus expiry keep running while the tank is inactive. Only
            // movement stops.
            invisibleDelay -= Time.deltaTime;
            tank.TankParams.Refresh();
            if (!isActive)
                return;
            if (moveDirection != null)
            {
                Vector2 v = moveDirection();
                // Maps 2D input onto the ground plane: (x, y) becomes (-y, 0, x), so input (1, 0)
                // moves along +z and (0, 1) moves along -x. The move is scaled by frame time.
                Vector3 move = v;
                move.z = move.x;
                move.x = -move.y;
                move.y = 0;
                physics.Move(move * Time.deltaTime);
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 9)
                hideCollider = other;
        }

        void OnTriggerExit(Collider other)
        {
            // Only leaving the stored zone clears it, so leaving another overlapping zone keeps the
            // tank hidden.
            if (hideCollider == other)
                hideCollider = null;
        }
        public override void Hit(float damage, DestroyableObject from)
        {
            base.Hit(damage, from);
            // Being hit reveals the tank for three seconds, overriding any shorter countdown left
            // from firing.
            invisibleDelay = 3f;
        }
        public override void Die(DestroyableObject from)
        {
            base.Die(from);
            ExplosionController.Show(ExplosionController.ExplosionType.Tank, Center);
        }
    }
}
