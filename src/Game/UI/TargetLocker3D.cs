/*
 * Places a marker on its target's Center in LateUpdate, after the frame's Updates have moved
 * things. It scales the marker in x and z to minSize plus the current scatter times
 * sizePerScatter. Show sets the target and activates the object; Hide clears the target and
 * deactivates the object.
 */
using System;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// World-space marker on the player's target; its size is minSize plus the weapon's current
    /// scatter times sizePerScatter.
    /// </summary>
    public class TargetLocker3D : MonoBehaviour
    {
        [SerializeField] private float minSize = 2f;
        [SerializeField] private float sizePerScatter = 1f;

        private Func<float> getScatter;
        private DestroyableObject target;

        public DestroyableObject Target => target;

        public void Init(Func<float> getScatter)
        {
            this.getScatter = getScatter;
        }

        public void Show(DestroyableObject target)
        {
            this.target = target;
            gameObject.SetActive(true);
            Refresh();
        }

        public void Hide()
        {
            InstantHide();
        }

        public void InstantHide()
        {
            target = null;
            gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            Refresh();
        }

        private void Refresh()
        {
            // With no target, the marker keeps its last position and scale.
            if (target == null)
                return;
            transform.position = target.Center;
            // Without Init the scatter counts as 0. For example, minSize 2 with a scatter of 0.5
            // and sizePerScatter 1 gives a size of 2.5.
            float size = minSize + (getScatter != null ? getScatter() : 0f) * sizePerScatter;
            transform.localScale = new Vector3(size, 1f, size);
        }
    }
}
