using UnityEngine;

namespace Game.Tank
{
    /// <summary>Класс - модель корпуса</summary>
    public class ChassisObject : MonoBehaviour
    {
        /// <summary>Точка установки башни</summary>
        public Transform TowerPlace;
        /// <summary>Прослойка для поиска всех объектов колес</summary>
        [SerializeField] Transform wheelsParent;
        /// <summary>Список всех объектов колес</summary>
        IWheels[] wheels;

        /// <summary>Получить и/или найти объекты всех колес</summary>
        public IWheels[] Wheels
        {
            get
            {
                // Wheels are looked up lazily on first access; with no wheels parent the property
                // returns null.
                if (wheels == null && wheelsParent != null)
                {
                    FindWheels();
                }
                return wheels;
            }
        }

        /// <summary>Проинициализировать объекты всех колес</summary>
        private void FindWheels()
        {
            // Skips inactive wheels, because GetComponentsInChildren is called without
            // includeInactive.
            wheels = wheelsParent.GetComponentsInChildren<IWheels>();
        }

    }
}
