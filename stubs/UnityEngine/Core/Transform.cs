// Stand-in for UnityEngine (Unity 4 API): Transform, the hierarchy and local/world placement of a GameObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        // As Unity, a position with NaN in it is refused with an error (e.g. CompactZ over children that share one z).
        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set
            {
                if (float.IsNaN(value.x) || float.IsNaN(value.y) || float.IsNaN(value.z)) Debug.LogError("localPosition assign attempt for '" + name + "' is not valid. Input localPosition is " + value + ".");
                else m_localPosition = value;
            }
        }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (value == m_parent) return;
                GameObject go = gameObject;
                bool was = go.activeInHierarchy;
                bool will = go.m_inScene && go.m_activeSelf && (value == null || value.gameObject.activeInHierarchy);
                if (was && !will) EngineHost.Deactivate(go);
                Vector3 p = position;
                Quaternion r = rotation;
                Vector3 s = WorldScale();
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value != null) value.m_children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.WorldScale();
                localScale = new Vector3(ps.x == 0 ? 0 : s.x / ps.x, ps.y == 0 ? 0 : s.y / ps.y, ps.z == 0 ? 0 : s.z / ps.z);
                if (!was && will) EngineHost.Activate(go);
            }
        }

        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }
        public int GetChildCount() { return m_children.Count; }
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
        /// throws a UnityException saying the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

        // A child (or deeper descendant with "a/b") by name.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        // The product of the local scales up to the root (Unity's lossyScale, without the shear of rotated parents).
        Vector3 WorldScale() { return m_parent == null ? localScale : Vector3.Scale(m_parent.WorldScale(), localScale); }

        internal string Path() { return m_parent == null ? name : m_parent.Path() + "/" + name; }

        internal void Collect(List<GameObject> all)
        {
            all.Add(gameObject);
            foreach (Transform c in m_children) c.Collect(all);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulerAngles);
            else rotation = Quaternion.Euler(eulerAngles) * rotation;
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        // The old form: angle in radians about a world axis through the object's position.
        public void RotateAround(Vector3 axis, float angle) { Rotate(axis, angle * Mathf.Rad2Deg, Space.World); }
    }
}
