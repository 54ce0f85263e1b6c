// Stand-in for Unity's Transform, RectTransform and RectTransformUtility (UI positions are screen pixels).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Transform, this one has no Find, Translate or Rotate and cannot be enumerated
    /// over its children.
    /// </summary>
    public class Transform : Component
    {
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        internal Transform() { }

        internal virtual Vector3 LP { get => lp; set => lp = value; }

        public Vector3 localPosition { get => LP; set => LP = value; }
        public Vector3 position
        {
            get => par == null ? LP : par.TransformPoint(LP);
            set => LP = par == null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => par == null ? lr : par.rotation * lr;
            set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = LP + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - LP), ls);
        }
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public Transform parent { get => par; set => SetParent(value, true); }
        public Transform root => par == null ? this : par.root;
        public int childCount => kids.Count;
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            for (var a = p; a != null; a = a.par) if (a == this) { Debug.LogError("SetParent would make a loop"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (par != null) par.kids.Remove(this); else Engine.roots.Remove(go);
            par = p;
            if (p != null) p.kids.Add(this); else if (!go.inert && !go.destroyed) Engine.roots.Add(go);
            Engine.version++;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                ls = p == null ? ws : Div(ws, p.lossyScale);
            }
            Engine.SyncTree(go);
        }

        public int GetSiblingIndex() => par != null ? par.kids.IndexOf(this) : Engine.roots.IndexOf(go);
        public void SetSiblingIndex(int index)
        {
            Engine.version++;
            if (par == null) { if (Engine.roots.Remove(go)) Engine.roots.Insert(System.Math.Clamp(index, 0, Engine.roots.Count), go); return; }
            par.kids.Remove(this);
            par.kids.Insert(System.Math.Clamp(index, 0, par.kids.Count), this);
        }

        internal void CopyLocal(Transform s)
        {
            lp = s.lp; lr = s.lr; ls = s.ls;
            if (this is RectTransform r && s is RectTransform o)
            { r.aMin = o.aMin; r.aMax = o.aMax; r.ap = o.ap; r.sd = o.sd; r.pv = o.pv; }
        }
    }

    /// <summary>Layout: a rect without a RectTransform parent fills the screen (the root canvas).</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), ap, sd = new Vector2(100, 100), pv = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);
        bool IsRoot => !(par is RectTransform);

        Vector2 AnchorRef()
        {
            var pr = ((RectTransform)par).rect;
            return new Vector2(pr.x + pr.width * (aMin.x + pv.x * (aMax.x - aMin.x)), pr.y + pr.height * (aMin.y + pv.y * (aMax.y - aMin.y)));
        }

        internal override Vector3 LP
        {
            get
            {
                if (IsRoot) return new Vector3(pv.x * Screen.width, pv.y * Screen.height, lp.z);
                var a = AnchorRef();
                return new Vector3(a.x + ap.x, a.y + ap.y, lp.z);
            }
            set
            {
                lp.z = value.z;
                if (!IsRoot) { var a = AnchorRef(); ap = new Vector2(value.x - a.x, value.y - a.y); }
            }
        }

        public Vector2 anchorMin { get => aMin; set => aMin = value; }
        public Vector2 anchorMax { get => aMax; set => aMax = value; }
        public Vector2 anchoredPosition { get => ap; set => ap = value; }
        public Vector2 sizeDelta { get => sd; set => sd = value; }
        public Vector2 pivot { get => pv; set => pv = value; }

        public Rect rect
        {
            get
            {
                Vector2 size;
                if (IsRoot) size = ScreenSize;
                else
                {
                    var ps = ((RectTransform)par).rect.size;
                    size = new Vector2(ps.x * (aMax.x - aMin.x) + sd.x, ps.y * (aMax.y - aMin.y) + sd.y);
                }
                return new Rect(-pv.x * size.x, -pv.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Corners in world space (screen pixels for UI): bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null or too short array throws here, whereas Unity logs an error and returns.
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true: the screen point is taken as a
            // world point, as for a screen-space overlay canvas, while Unity projects through a
            // given camera onto the rect's plane and returns false when the point misses that
            // plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
