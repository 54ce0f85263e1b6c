using System;
using System.Collections.Generic;
using UnityEngine;

namespace Default.Utils
{
    /// <summary>
    /// Small helpers for pools, raycasts and angles.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Grows the pool under parent to count children by cloning its first child.
        /// </summary>
        public static void GenerateObjects(this Transform parent, int count)
        {
            if (parent.childCount == 0) return;
            GameObject template = parent.GetChild(0).gameObject;
            while (parent.childCount < count)
                UnityEngine.Object.Instantiate(template, parent);
        }

        /// <summary>
        /// Sorts hits in place, nearest first.
        /// </summary>
        public static void SortRaycastResult(RaycastHit[] hits)
        {
            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        }

        /// <summary>
        /// Returns the element at index, cloning the first element under the same parent when the list
        /// is too short; the returned element is active.
        /// </summary>
        public static T GetElementOrClone<T>(this List<T> list, int index) where T : Component
        {
            while (list.Count <= index)
                list.Add(UnityEngine.Object.Instantiate(list[0], list[0].transform.parent));

            list[index].gameObject.SetActive(true);
            return list[index];
        }

        /// <summary>
        /// Maps each Euler angle from [0,360) to (-180,180], so 350 reads as -10.
        /// </summary>
        public static Vector3 NormolizedAngle(this Vector3 euler)
        {
            return new Vector3(Normolize(euler.x), Normolize(euler.y), Normolize(euler.z));
        }

        private static float Normolize(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle <= -180f) angle += 360f;
            return angle;
        }
    }
}
