/*
 * Keeps a list of world-space waypoints with a look target. It draws them in the scene view and
 * can drop them onto the ground beneath.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.AI {
    public class EnemyRespPoint : MonoBehaviour {
        public List<Vector3> Points;
        public Transform LookPoint;
        
        private void OnDrawGizmos()
        {
            // An unassigned list draws nothing instead of failing in the loop.
            if (Points == null)
            {
                return;    
            }

            for (int i = 0; i < Points.Count; i++)
            {
                // Each point gets a translucent cyan sphere of radius 2 and a wire sphere of
                // radius 20.
                Gizmos.color = new Color(0f, 1f, 1f, 0.3f);
                Gizmos.DrawSphere(Points[i], 2f);
                Gizmos.DrawWireSphere(Points[i], 20f);
            }
        }

        [ContextMenu("Put WayPoints To Ground")]
        public void GroundWayPoints()
        {
            for (var i = 0; i < Points.Count; i++)
            {
                var point = Points[i];
                // The ray starts 500 units above the point and reaches 2000 down against layer
                // mask 1, the Default layer. Points whose ray hits nothing keep their old
                // position.
                point.y += 500;
                if (Physics.Raycast(point, Vector3.down, out var hit, 2000, 1))
                {
                    Points[i] = hit.point;
                }
            }
        }
        
        [ContextMenu("Save WayPoints")]
        public void SaveWayPoints()
        {
            
        }
    }
}
