/*
 * Moves one pooled projectile by hand in FixedUpdate and resolves what it hits. Launch sets the
 * direction and velocity, then LaunchInit stores the shot data, checks for an overlap at the start
 * point and otherwise shows the bullet and its trail. Each fixed step casts a ray from the current
 * position to the next. The first collider that is neither the sender nor a same-team layer-12
 * object ends the flight through Hit, which applies damage with range falloff, shows an explosion
 * and hides the bullet. The trail lives under a separate container so it can fade after the bullet
 * is hidden, and IsActive stays true until then.
 */
using UnityEngine;
using DG.Tweening;
using Default.Utils;

namespace Game
{
    ///<summary>Класс пули</summary>
    public class BulletBase : MonoBehaviour
    {
        /// <summary>Звук</summary>
        [SerializeField] protected AudioClip sound;
        /// <summary>Тип взрыва</summary>
        [SerializeField] protected ExplosionController.ExplosionType explosionType;
        /// <summary>Эффект летящей пули</summary>
        [SerializeField] protected TrailRenderer trail;

        /// <summary>Наносимый урон по попаданию</summary>
        protected float damage = 1;
        /// <summary>Начальная скорость полета</summary>
        protected float speed = 300;
        /// <summary>Вектор скорости полета</summary>
        protected Vector3 velocity;

        /// <summary>Позиция в следующем шаге полета</summary>
        protected Vector3 nextPosition;
        /// <summary>Команда, чей танк произвел выстрел</summary>
        protected int senderTeam;
        /// <summary>Цель, в которую должна попасть пуля (если пуля является управляемой)</summary>
        protected DestroyableObject target;
        /// <summary>Флаг, следит ли пуля за целью (true - если является управляемой, false - если нет)</summary>
        protected bool targetFollow = false;
        /// <summary>Флаг, является ли этот шаг полета пули первым</summary>
        protected bool firstMove = false;
        /// <summary>Объект, произведший выстрел</summary>
        protected DestroyableObject sender;

        /// <summary>Максимальная дальность полета пули</summary>
        protected float range;
        /// <summary>Начальная точка полета пули</summary>
        protected Vector3 startPosition;

        /// <summary>Флаг активности пули</summary>
        public bool IsActive { get; protected set; } = false;
        /// <summary>Отложенное скрытие шлейфа</summary>
        Tween hideTrailTween;

        /// <summary>Функция инициализации пули</summary>
        public virtual void Init(BulletController bulletController, Transform particlesContainer)
        {
            // The trail is moved out of the bullet's hierarchy, so deactivating the bullet does
            // not switch the trail off. From here on, FixedUpdate, LaunchInit and Hit set the
            // trail's position by hand.
            trail.gameObject.SetActive(false);
            trail.transform.parent = particlesContainer;
        }

        /// <summary>Обновление позиции пули</summary>
        protected virtual void FixedUpdate()
        {
            // The first fixed step after LaunchInit only snaps the trail onto the bullet and does
            // not move it, so the first step ray starts at the launch point.
            if (firstMove)
            {
                firstMove = false;
                trail.transform.position = transform.position;
                return;
            }
            // A guided bullet re-aims at the target's transform position every step at constant
            // speed, while Launch first aimed it at Center.
            if (targetFollow)
                velocity = (target.transform.position - transform.position).normalized * speed;
            nextPosition = transform.position + velocity * Time.fixedDeltaTime;
            // If the ray to nextPosition hits something, Hit has already handled the bullet, and
            // it stays where it was.
            if (!CheckStepHit())
            {
                transform.position = nextPosition;
                trail.transform.position = nextPosition;
                // Range is the straight-line distance from the launch point, so a curving guided
                // bullet also stops once it is range units away.
                if ((nextPosition - startPosition).magnitude > range)
                    Hide();
            } 
        }

        /// <summary>Спрятать пулю(логически и визуально)</summary>
        public virtual void Hide()
        {
            gameObject.SetActive(false);
            // The trail stays visible for twice its own time so it can fade out. IsActive becomes
            // false only when HideTrail runs.
            hideTrailTween = DOVirtual.DelayedCall(trail.time * 2, HideTrail);
        }

        /// <summary>Функция для исключительно визуального скрытия шлейфа пули</summary>
        void HideTrail()
        {
            if (trail != null)
                trail.gameObject.SetActive(false);
            IsActive = false;
        }

        /// <summary>Запустить неуправляемую пулю</summary>
        public virtual void Launch(Vector3 startPos, Vector3 targetPos, float damage, int senderTeam, float speed, float range, DestroyableObject sender = null)
        {
            targetFollow = false;
            transform.LookAt(targetPos);
            velocity = (targetPos - startPos).normalized * speed;
            LaunchInit(startPos, damage, senderTeam, speed, range, sender);
        }

        /// <summary>Запустить управляемую пулю</summary>
        public virtual void Launch(Vector3 startPos, DestroyableObject target, float damage, int senderTeam, float speed, float range, DestroyableObject sender = null)
        {
            targetFollow = true;
            this.target = target;
            transform.LookAt(this.target.Center);
            velocity = (this.target.Center - startPos).normalized * speed;
            LaunchInit(startPos, damage, senderTeam, speed, range, sender);
        }

        /// <summary>Функция инициализации полета пули</summary>
        protected virtual void LaunchInit(Vector3 startPos, float damage, int senderTeam, float speed, float range, DestroyableObject sender = null)
        {
            // Cancels a pending five-second Hide and a pending HideTrail from earlier uses of this
            // pooled bullet, so they cannot cut the new flight short.
            CancelInvoke();
            hideTrailTween?.Kill();

            // IsActive must be true before the overlap check below, because Hit returns at once
            // while it is false.
            IsActive = true;
            this.sender = sender;
            this.speed = speed;
            this.damage = damage;
            this.senderTeam = senderTeam;
            this.range = range;
            startPosition = startPos;

            // Tests a sphere of radius 0.05 at the start point on layers 0, 10 and 12, the same
            // mask as CheckStepHit, to catch a muzzle that already sits inside a collider.
            Collider[] hits = Physics.OverlapSphere(startPos, 0.05f, (1 << 0) | (1 << 10) | (1 << 12));
            if (hits != null && hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    DestroyableObject obj = hits[i].gameObject.GetComponent<DestroyableObject>();
                    if (obj == null)
                    {
                        DestroyableObjectCollider col = hits[i].gameObject.GetComponent<DestroyableObjectCollider>();
                        if (col != null)
                            obj = col.Object;
                    }
                    // Skips the shooter itself and any layer-12 objects of the shooter's team.
                    if (obj != null && (obj == sender || (obj.gameObject.layer == 12 && obj.Team == senderTeam)))
                        continue;

                    // The first remaining overlap is hit at the start point, and the bullet is
                    // never shown. obj is null for a collider with no DestroyableObject, and that
                    // case still explodes.
                    Hit(obj, startPos);
                    return;
                }
            }
            // Caps the flight at five seconds of scaled time, whatever the range.
            Invoke("Hide", 5);
            transform.position = startPos;
            transform.forward = velocity;
            // Clearing the trail before moving it stops a streak from being drawn from where the
            // previous flight ended.
            trail.Clear();
            trail.transform.position = startPos;
            trail.gameObject.SetActive(true);
            gameObject.SetActive(true);
            firstMove = true;
        }

        /// <summary>Функция попадания</summary>
        protected virtual void Hit(DestroyableObject target, Vector3 point)
        {
            if (!IsActive)
                return;

            if (target != null)
            {
                // A senderTeam of -1 damages any team. Otherwise, same-team targets take no
                // damage, but the explosion still shows.
                if (senderTeam == -1 || target.Team != senderTeam)
                {
                    float d = damage;
                    float dist = (point - startPosition).magnitude;
                    // Damage is full up to half the range, then drops linearly to zero at the
                    // range. With range 100 and damage 10, a hit at 75 deals 10 * (1 - 0.75) * 2 =
                    // 5. Beyond the range the result is clamped to 0.
                    if (dist > range / 2)
                    {
                        d *= (1 - (dist / range)) * 2;
                        if (d < 0)
                            d = 0;
                    }
                    target.Hit(d, sender);
                }
            }
            ExplosionController.Show(explosionType, point);
            trail.transform.position = point;
            Hide();
        }

        /// <summary>Проверка возможности попадания пули в следующем шаге</summary>
        protected bool CheckStepHit()
        {
            RaycastHit[] hits;
            Vector3 p = nextPosition - transform.position;
            hits = Physics.RaycastAll(transform.position, p, p.magnitude, (1 << 0) | (1 << 10) | (1 << 12));
            if (hits != null && hits.Length > 0)
            {
                // RaycastAll returns hits in no set order, so they are sorted by
                // Utils.SortRaycastResult before the loop takes the first one that qualifies.
                Utils.SortRaycastResult(hits);

                for (int i = 0; i < hits.Length; i++)
                {
                    DestroyableObject obj = hits[i].collider.gameObject.GetComponent<DestroyableObject>();
                    if (obj == null)
                    {
                        DestroyableObjectCollider col = hits[i].collider.gameObject.GetComponent<DestroyableObjectCollider>();
                        if (col != null)
                            obj = col.Object;
                    }
                    if (obj != null && (obj == sender || (obj.gameObject.layer == 12 && obj.Team == senderTeam)))
                        continue;

                    // Colliders without a DestroyableObject also stop the bullet, which is then
                    // hit with a null target.
                    Hit(obj, hits[i].point);
                    return true;
                }
            }
            return false;
        }
    }
}
