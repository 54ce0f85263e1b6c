// Stands in for UnityEngine.UI.Selectable, Button, Toggle and ToggleGroup (clicks only, no visual states).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable itself and not switched off by a CanvasGroup above.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.AllowAbove(transform, g => g.interactable);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// eventData is ignored, so any pointer button clicks; Unity's Button reacts to the left
        /// button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn = true;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value); }
        public ToggleGroup group => m_Group;

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            bool grouped = m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled;
            // the last toggle on in a group that may not switch off stays on
            if (grouped && !value && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
            m_IsOn = value;
            if (grouped && value) m_Group.NotifyToggleOn(this);
            onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// Any pointer button toggles here; Unity's Toggle reacts to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff => m_AllowSwitchOff;

        /// <summary>Switches off every other active toggle of this group.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Object.FindObjectsOfType<Toggle>())
                if (t != toggle && t.group == this && t.isOn) t.isOn = false;
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (Toggle t in Object.FindObjectsOfType<Toggle>())
                if (t != toggle && t.group == this && t.isOn && t.isActiveAndEnabled) return true;
            return false;
        }
    }
}
