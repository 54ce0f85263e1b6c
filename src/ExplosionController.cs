/*
 * Keeps one static pool of Explosion effects for each ExplosionType and shows them on request.
 * Init finds the controller in the scene, or instantiates the "ExplosionController" resource. It
 * has each parent transform generate children, collects the Explosion components under them into
 * ListIteratorBehaivor pools, and then hides every effect. Show takes nextInactive from the pool
 * for the type and calls its Show, so Init must run before any Show. OnDestroy clears the static
 * instance, which turns Show into a no-op until Init runs again.
 */
using Default.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Класс, хранящий взрывы</summary>
public class ExplosionController : MonoBehaviour
{
    /// <summary>Тип взрыва</summary>
    public enum ExplosionType
    {
        /// <summary>
        /// None has no pool, and both Show overloads return on it, so it means no explosion.
        /// </summary>
        None,
        Bullet,
        Tank,
        LandMine,
        PickHeal,
    }

    /// <summary>Эффекты взрывов для пуль</summary>
    [SerializeField] Transform bulletExplParent;
    /// <summary>Эффекты взрывов для танков</summary>
    [SerializeField] Transform tankExplParent;
    /// <summary>Эффекты взрывов для мин</summary>
    [SerializeField] Transform mineExplParent;
    /// <summary>Эффекты взрывов для пикапов</summary>
    [SerializeField] Transform pickHealParent;



    /// <summary>
    /// Keyed only by the four non-None types, and filled only on an Init that finds instance null.
    /// </summary>
    static Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>> items;
    static ExplosionController instance;

    /// <summary>Инициализация взрывов</summary>
    public static void Init()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<ExplosionController>();
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<ExplosionController>("ExplosionController"));
            }
            // Counts requested from GenerateObjects for each parent: 25 for bullets and 10 for
            // each other type.
            instance.bulletExplParent.GenerateObjects(25);
            instance.tankExplParent.GenerateObjects(10);
            instance.mineExplParent.GenerateObjects(10);
            instance.pickHealParent.GenerateObjects(10);

            // Passing true to GetComponentsInChildren includes inactive children, so effects that
            // are already hidden are still collected.
            items = new Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>>()
            {
                { ExplosionType.Bullet, new ListIteratorBehaivor<Explosion>(instance.bulletExplParent.transform.GetComponentsInChildren<Explosion>(true).ToList()) },
                { ExplosionType.Tank, new ListIteratorBehaivor<Explosion>(instance.tankExplParent.transform.GetComponentsInChildren<Explosion>(true).ToList()) },
                { ExplosionType.LandMine, new ListIteratorBehaivor<Explosion>(instance.mineExplParent.transform.GetComponentsInChildren<Explosion>(true).ToList()) },
                { ExplosionType.PickHeal, new ListIteratorBehaivor<Explosion>(instance.pickHealParent.transform.GetComponentsInChildren<Explosion>(true).ToList()) },
            };
        }
        // Runs on every Init, not only the first, so calling Init again sets all effects back to
        // hidden.
        Hide();
    }

    /// <summary>Логическое и визуальное скрытие всех эффектов</summary>
    public static void Hide()
    {
        foreach (var l in items.Values)
        {
            foreach (var effect in l.list)
            {
                effect.Hide();
            }
        }
    }
    /// <summary>Вывести эффект взрыва указанного типа в определенной позиции</summary>
    public static void Show(ExplosionType type, Vector3 position)
    {
        // This guard makes Show do nothing before Init or after the controller is destroyed.
        if (instance == null || type == ExplosionType.None)
            return;
        items[type].nextInactive.Show(position);
    }

    /// <summary>Вывести эффект взрыва указанного типа в определенной позиции, который может привязаться к указанному объекту и следовать за ним</summary>
    public static void Show(ExplosionType type, Transform target, bool follow = false)
    {
        if (instance == null || type == ExplosionType.None)
            return;
        items[type].nextInactive.Show(target, follow);
    }

    void OnDestroy()
    {
        instance = null;
    }
}
