using UnityEngine;

namespace Game.Tank
{
	public class TowerObject : MonoBehaviour
	{
        /// <summary>Точки размещения оружия</summary>
        public Transform[] WeaponPlace;
        /// <summary>Лимиты поворота башни</summary>
        public float MinAngle = -360, MaxAngle = 360;
    }
}
