/*
 * Picks a NavMesh-reachable destination from the waypoint sets on EnemyRespPoint components.
 * NearestPoints scores points inside a distance ring by range and heading, then sorts them.
 * GetRound and GetFreePoint walk those lists and return the first candidate reached by a straight
 * path, or the start when none is.
 */
using System;
using System.Collections.Generic;
using Default.Utils;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Game.AI {
    public class StaticNavigation : MonoBehaviour {
        
        public EnemyRespPoint RoundBig;
        public EnemyRespPoint RoundSmall;
        public EnemyRespPoint OtherPoints;

        public Transform Center;
        public Transform LeftTop;
        public Transform RightTop;
        public Transform LeftBot;
        public Transform RightBot;
        
        public Vector3 GetRound(Vector3 from, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f)
        {
            var big = NearestPoints(from, RoundBig, minDist, maxDist, forward, recomendedDot);
            var small = NearestPoints(from, RoundSmall, minDist, maxDist, forward, recomendedDot);

            var count = Mathf.Max(big.Count, small.Count);
            
            for (int i = 0; i < count; i++)
            {
                // A rank that only one list has is checked alone: the shorter list takes the
                // other's candidate, so both paths below lead to the same point.
                if (small.Count <= i)
                {
                    small.Add(big[i]);
                }

                if (big.Count <= i)
                {
                    big.Add(small[i]);
                }
                
                // The start is snapped to the NavMesh within 2 units. If from lies farther off the
                // mesh, no candidate is tested and from is returned.
                if (NavMesh.SamplePosition(from, out var navHit, 2f, NavMesh.AllAreas))
                {
                    var pathBig = new NavMeshPath();
                    var pathSmall = new NavMeshPath();
                    
                    NavMesh.CalculatePath(navHit.position, small[i].Value, NavMesh.AllAreas, pathSmall);
                    NavMesh.CalculatePath(navHit.position, big[i].Value, NavMesh.AllAreas, pathBig);

                    // Two corners means only start and end, so the target is reachable in a
                    // straight line. A failed path has no corners and a bent one has more.
                    if (pathSmall.corners.Length == 2)
                    {
                        if (pathBig.corners.Length == 2)
                        {
                            // When both paths are straight, the range -smallKey..bigKey favours
                            // the lower score. With small scoring 10 and big 30, the draw lands in
                            // 0..30 and picks small 75% of the time.
                            return (Random.Range(-small[i].Key, big[i].Key) >= 0 ? small[i] : big[i]).Value;
                        }
                        
                        return small[i].Value;
                    }

                    if (pathBig.corners.Length == 2)
                    {
                        return big[i].Value;
                    }
                }
            }
            
            return from;
        }

        /// <summary>
        /// Pools all three sets and returns the first sorted candidate with a straight path.
        /// </summary>
        public Vector3 GetFreePoint(Vector3 from, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f)
        {
            var points = NearestPoints(from, new EnemyRespPoint[] {RoundBig, RoundSmall, OtherPoints}, minDist, maxDist, forward, recomendedDot);

            for (int i = 0; i < points.Count; i++)
            {
                if (NavMesh.SamplePosition(from, out var navHit, 2f, NavMesh.AllAreas))
                {
                    var path = new NavMeshPath();
                    NavMesh.CalculatePath(navHit.position, points[i].Value, NavMesh.AllAreas, path);

                    if (path.corners.Length == 2)
                    {
                        return points[i].Value;
                    }
                }
            }

            return from;
        }
        
        /// <summary>
        /// Keeps points strictly between minDist and maxDist. Each scores mag plus (|recomendedDot
        /// - dot|, plus 1 when behind) times mag times 10. With mag 50 and recomendedDot 1: dot 1
        /// scores 50, dot 0 scores 550, and dot -0.5 scores 1300.
        /// </summary>
        public List<ValuePair<float, Vector3>> NearestPoints(Vector3 from, EnemyRespPoint waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f)
        {
            var list = new List<ValuePair<float, Vector3>>();

            for (int i = 0; i < waypoints.Points.Count; i++)
            {
                var v = waypoints.Points[i] - from;
                var dot = Vector3.Dot(forward.normalized, v.normalized);
                var mag = v.magnitude;
                if (mag > minDist && mag < maxDist)
                {
                    list.Add(new ValuePair<float, Vector3>(mag + (Mathf.Abs(recomendedDot - dot) + (dot < 0 ? 1 : 0)) * mag * 10f, waypoints.Points[i]));
                }
            }

            if (list.Count > 1)
            {
                // The first pair serves as the comparer. The Count guard skips sorting a single
                // entry and never reads list[0] on an empty list.
                list.Sort(list[0]);
            }
            
            return list;
        }
        
        /// <summary>
        /// Uses the same scoring as the single-set overload, pooled so every set's points rank
        /// together.
        /// </summary>
        public List<ValuePair<float, Vector3>> NearestPoints(Vector3 from, EnemyRespPoint[] waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1f)
        {
            var list = new List<ValuePair<float, Vector3>>();

            for (int a = 0; a < waypoints.Length; a++)
            {
                for (int i = 0; i < waypoints[a].Points.Count; i++)
                {
                    var v = waypoints[a].Points[i] - from;
                    var dot = Vector3.Dot(forward.normalized, v.normalized);
                    var mag = v.magnitude;
                    if (mag > minDist && mag < maxDist)
                    {
                        list.Add(new ValuePair<float, Vector3>(mag + (Mathf.Abs(recomendedDot - dot) + (dot < 0 ? 1 : 0)) * mag * 10f, waypoints[a].Points[i]));
                    }
                }
            }
            
            if (list.Count > 1)
            {
                list.Sort(list[0]);
            }
            
            return list;
        }
    }
}
