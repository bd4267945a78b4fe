// Stand-in for the Unity engine's Transform and RectTransform: the object tree (parent,
// children, sibling order, Find) with positions that follow the parent's position and scale.
// Rotation is kept as a value only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localScale = t.localScale;
            localRotation = t.localRotation;
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        /// <summary>
        /// World rotation is just the local rotation here, so a parent's rotation is ignored; in
        /// Unity, rotation combines the rotations of every parent.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        // 2D: the right axis turns with the z rotation only.
        public Vector3 right
        {
            get { float a = eulerAngles.z * Mathf.Deg2Rad; return new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0); }
            set { eulerAngles = new Vector3(0, 0, (float)System.Math.Atan2(value.y, value.x) * Mathf.Rad2Deg); }
        }
        /// <summary>
        /// up and forward stay fixed here whatever the rotation, unlike Unity, where they turn with
        /// it.
        /// </summary>
        public Vector3 up { get { return Vector3.up; } }
        public Vector3 forward { get { return Vector3.forward; } }

        /// <summary>
        /// Points and vectors are scaled and offset but never rotated, so a rotated parent places
        /// its children as if it had no rotation, unlike Unity.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + TransformVector(p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        public Vector3 TransformVector(Vector3 v) { return Vector3.Scale(lossyScale, v); }
        public void Translate(Vector3 translation) { position += translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (wasActive && p != null && !p.gameObject.activeInHierarchy) Runtime.Deactivate(gameObject);
            SetParentQuiet(p);
            if (worldPositionStays) position = world;
            if (!wasActive && gameObject.activeInHierarchy) Runtime.Activate(gameObject);
        }
        internal void SetParentQuiet(Transform p)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null)
            {
                p.children.Add(this);
                gameObject.scene = p.root.gameObject.scene;
            }
        }

        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(System.Math.Min(index, _parent.children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent) if (t == p) return true;
            return false;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }

        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        /// <summary>
        /// The size is sizeDelta alone; in Unity, stretched anchors add the anchor span of the
        /// parent's size, so this matches only while anchorMin equals anchorMax.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}

namespace UnityEngine
{
    // UI transforms stand in screen pixels, as on an overlay canvas.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            Vector3 p = cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
