/*
 * Forwards pointer enter and exit events on this object to the callbacks set by Init, passing
 * itself; before Init, or with null callbacks, the events are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Hangar.Equipment
{
    public class PointerOnMe : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Action<PointerOnMe> onEnter;
        private Action<PointerOnMe> onExit;

        public void Init(Action<PointerOnMe> onEnter, Action<PointerOnMe> onExit)
        {
            this.onEnter = onEnter;
            this.onExit = onExit;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null) onEnter(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null) onExit(this);
        }
    }
}
