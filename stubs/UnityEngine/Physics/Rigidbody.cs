// Stands in for UnityEngine.Rigidbody: settings are held; MovePosition/MoveRotation apply at the next physics step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyInterpolation { Interpolate = 1 }
    public enum CollisionDetectionMode { Continuous = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// These settings are only stored. This stub simulates no gravity, drag, mass or
        /// collisions, so a body moves only through position, rotation and the Move calls.
        /// </summary>
        [SerializeField] float m_Mass = 1;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyInterpolation m_Interpolation;
        [SerializeField] CollisionDetectionMode m_CollisionDetection;
        [SerializeField] RigidbodyConstraints m_Constraints;

        Vector3? pendingPosition;
        Quaternion? pendingRotation;
        static readonly List<Rigidbody> pending = new List<Rigidbody>();

        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyInterpolation interpolation { get => m_Interpolation; set => m_Interpolation = value; }
        public CollisionDetectionMode collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }

        /// <summary>The body's pose; moves requested this step show only after the step.</summary>
        public Vector3 position
        {
            get => transform.position;
            // This sets the transform at once, whereas Unity updates the transform only after the
            // next physics step.
            set { pendingPosition = null; transform.position = value; }
        }
        public Quaternion rotation
        {
            get => transform.rotation;
            set { pendingRotation = null; transform.rotation = value; }
        }

        public void MovePosition(Vector3 position) { pendingPosition = position; Queue(); }
        public void MoveRotation(Quaternion rot) { pendingRotation = rot; Queue(); }

        void Queue()
        {
            if (!pending.Contains(this)) pending.Add(this);
        }

        /// <summary>Applies the queued moves of all bodies.</summary>
        internal static void ApplyPending()
        {
            foreach (Rigidbody rb in pending.ToArray())
            {
                if (rb == null) continue;
                if (rb.pendingPosition.HasValue) rb.transform.position = rb.pendingPosition.Value;
                if (rb.pendingRotation.HasValue) rb.transform.rotation = rb.pendingRotation.Value;
                rb.pendingPosition = null;
                rb.pendingRotation = null;
            }
            pending.Clear();
        }
    }
}
