/*
 * Holds static pools of BulletBase objects for two BulletsType values and launches bullets from
 * them. The first Init finds the controller in the scene, or instantiates the "BulletController"
 * resource. It then generates children under each parent and collects their BulletBase components.
 * Every Init then re-initialises and hides all bullets. Launch takes the pool's nextInactive
 * bullet, forwards the shot to it and returns it. It returns null before Init or for a type that
 * has no pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class BulletController : MonoBehaviour
    {
        public enum BulletsType
        {
            Bullet,
            SmallBullet,
        }
        [SerializeField] Transform particlesContainer, bulletsParent, smallBulletParent;

        static Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>> items;
        static BulletController instance;

        public static void Hide()
        {
            // Hide may be called before Init, and with no pools it does nothing.
            if (items == null)
                return;
            foreach (var l in items.Values)
            {
                foreach (var bullet in l.list)
                {
                    bullet.Hide();
                }
            }
        }

        public static void Init()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BulletController>();
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<BulletController>("BulletController"));
                }
                // Requests 30 regular bullets and 50 small ones from GenerateObjects.
                Default.Utils.Utils.GenerateObjects(instance.bulletsParent, 30);
                Default.Utils.Utils.GenerateObjects(instance.smallBulletParent, 50);

                items = new Dictionary<BulletsType, ListIteratorBehaivor<BulletBase>>();
                items.Add(BulletsType.Bullet, new ListIteratorBehaivor<BulletBase>(instance.bulletsParent.GetComponentsInChildren<BulletBase>(true).ToList()));
                items.Add(BulletsType.SmallBullet, new ListIteratorBehaivor<BulletBase>(instance.smallBulletParent.GetComponentsInChildren<BulletBase>(true).ToList()));
            }
            // This loop runs on every Init, including repeats, so all bullets are reset even when
            // the pools already exist.
            foreach (var l in items.Values)
            {
                foreach (var bullet in l.list)
                {
                    // Passing particlesContainer moves each trail there. The Hide call right after
                    // starts the delayed trail shutdown that clears IsActive.
                    bullet.Init(instance, instance.particlesContainer);
                    bullet.Hide();
                }
            }
        }
        public static BulletBase Launch(BulletsType type, Vector3 startPos, Vector3 targetPos, float damage, int senderTeam, float speed, float range, DestroyableObject sender = null)
        {
            // Returning null instead of throwing lets callers fire before Init without an
            // exception.
            if (items == null || !items.ContainsKey(type))
                return null;
            var bullet = items[type].nextInactive;
            bullet.Launch(startPos, targetPos, damage, senderTeam, speed, range, sender);
            return bullet;
        }
        public static BulletBase Launch(BulletsType type, Vector3 startPos, DestroyableObject target, float damage, int senderTeam, float speed, float range, DestroyableObject sender = null)
        {
            if (items == null || !items.ContainsKey(type))
                return null;
            var bullet = items[type].nextInactive;
            bullet.Launch(startPos, target, damage, senderTeam, speed, range, sender);
            return bullet;
        }

        void OnDestroy()
        {
            // Only the instance reference is reset. The next Init then sees null and rebuilds the
            // pools.
            instance = null;
        }
    }
}
