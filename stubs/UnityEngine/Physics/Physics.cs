// Stands in for UnityEngine.Physics: ray and sphere queries over plain shapes, and trigger enter/exit each fixed step.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // all but Ignore Raycast
        public const int AllLayers = ~0;

        static List<Contact> touching = new List<Contact>();

        /// <summary>Active, enabled colliders whose layer is in the mask.</summary>
        static List<Collider> Live(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                    list.Add(c);
            return list;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Live(layerMask))
                if (c.GetShape().Ray(origin, d, maxDistance, out float t))
                    hits.Add(new RaycastHit { point = origin + d * t, distance = t, collider = c });
            return hits.ToArray();
        }

        /// <summary>The nearest hit along the ray.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool any = false;
            foreach (RaycastHit h in RaycastAll(origin, direction, maxDistance, layerMask))
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var probe = new Shape { c = position, r = radius };
            return Live(layerMask).FindAll(c => probe.Overlaps(c.GetShape())).ToArray();
        }

        /// <summary>Runs after each FixedUpdate round: queued body moves, then trigger enter/exit messages.</summary>
        internal static void Step()
        {
            Rigidbody.ApplyPending();
            List<Collider> all = Live(AllLayers);
            var shapes = all.ConvertAll(c => c.GetShape());
            var bodies = all.ConvertAll(c => c.attachedRigidbody);
            var now = new List<Contact>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    // Pairs with no trigger are skipped, so this stub raises no OnCollisionEnter,
                    // Stay or Exit, which Unity sends for solid contacts.
                    if (!all[i].isTrigger && !all[j].isTrigger) continue;
                    if (bodies[i] == bodies[j]) continue; // both static, or parts of one body
                    if (!shapes[i].Overlaps(shapes[j])) continue;
                    Collider a = all[i], b = all[j];
                    int k = touching.FindIndex(p => p.a == a && p.b == b || p.a == b && p.b == a);
                    // A pair that is still touching only carries over to the next step. Unity
                    // would also send OnTriggerStay on every step, which this stub never sends.
                    if (k >= 0) { now.Add(touching[k]); touching.RemoveAt(k); continue; }
                    var c = new Contact { a = a, b = b, ra = Receivers(a, bodies[i]), rb = Receivers(b, bodies[j]) };
                    now.Add(c);
                    Notify("OnTriggerEnter", c);
                }
            List<Contact> gone = touching;
            touching = now;
            foreach (Contact c in gone) Notify("OnTriggerExit", c);
        }

        /// <summary>Two colliders touching, with the objects told about each (kept for exits after a destroy).</summary>
        class Contact { public Collider a, b; public GameObject[] ra, rb; }

        /// <summary>The collider's object, and its Rigidbody's object when that is another one.</summary>
        static GameObject[] Receivers(Collider c, Rigidbody body) =>
            body != null && body.gameObject != c.gameObject ? new[] { c.gameObject, body.gameObject } : new[] { c.gameObject };

        static void Notify(string message, Contact c)
        {
            Send(message, c.ra, c.b);
            Send(message, c.rb, c.a);
        }

        static void Send(string message, GameObject[] to, Collider other)
        {
            foreach (GameObject g in to)
            {
                if (g == null) continue;
                try { g.SendMessage(message, other, SendMessageOptions.DontRequireReceiver); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
