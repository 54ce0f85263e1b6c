// Stands in for UnityEngine.UI.GraphicRaycaster: rect hit test of the Graphics under its canvas.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>Appends the raycast-target Graphics under the pointer, topmost (last in hierarchy order) first.</summary>
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] all = GetComponentsInChildren<Graphic>();
            for (int i = all.Length - 1; i >= 0; i--)
                if (all[i].Raycast(eventData.position, null))
                    resultAppendList.Add(new RaycastResult { gameObject = all[i].gameObject });
        }
    }
}
