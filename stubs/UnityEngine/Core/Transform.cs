// Stands for UnityEngine.Transform: the hierarchy and its local/world pose math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a parent link, a child list and a local pose on each transform and derives every world
    /// value (position, rotation, matrices, lossyScale) by walking up the parents on each read.
    /// Space has only Self, while Unity's also has World; Rotate and Translate ignore relativeTo
    /// and always work in local axes, as Unity does for Self.
    /// </summary>
    public enum Space { Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        /// <summary>Hooks for RectTransform: every read and write of the local position goes through these.</summary>
        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 value) => m_LocalPosition = value;
        /// <summary>Hook for RectTransform: called after the parent changed.</summary>
        internal virtual void OnParentChanged() { }

        public Vector3 localPosition { get => GetLocalPosition(); set => SetLocalPosition(value); }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent == null ? GetLocalPosition() : m_Parent.TransformPoint(GetLocalPosition());
            set => SetLocalPosition(m_Parent == null ? value : m_Parent.InverseTransformPoint(value));
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(GetLocalPosition(), m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 lossyScale
        {
            get
            {
                var m = Matrix4x4.Rotate(Quaternion.Inverse(rotation)) * localToWorldMatrix;
                return new Vector3(m.m00, m.m11, m.m22);
            }
        }

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo) => m_LocalRotation *= Quaternion.Euler(eulers);

        public void Translate(Vector3 translation, Space relativeTo) => position += TransformDirection(translation);

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Keeps the world pose when worldPositionStays, else the local one; activation follows the new parent.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            if (parent != null && parent.IsChildOf(this)) { Debug.LogError("SetParent: the new parent is a child of " + name); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = m_GameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var p = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(p.x != 0 ? scale.x / p.x : 0, p.y != 0 ? scale.y / p.y : 0, p.z != 0 ? scale.z / p.z : 0);
            }
            OnParentChanged();
            if (wasActive != m_GameObject.activeInHierarchy) Engine.RefreshTree(m_GameObject);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent) return true;
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity also reorders root objects in the
            // scene.
            if (m_Parent == null) return;
            var siblings = m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }
}
