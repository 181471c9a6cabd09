// Stand-in for Unity's UnityEngine.Transform (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        /// <summary>
        /// Unity reaches the parent through the public parent property, which this stub lacks; code
        /// here uses this internal field instead.
        /// </summary>
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            Vector3 pos = position, scale = LossyScale;
            Quaternion rot = rotation;
            bool wasActive = owner.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                PlayerLoop.RemoveRoot(owner);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                PlayerLoop.AddRoot(owner);
            }
            position = pos;
            rotation = rot;
            Vector3 ps = parent == null ? Vector3.one : parent.LossyScale;
            localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            if (wasActive != owner.activeInHierarchy)
            {
                PlayerLoop.ActivationChanged(owner, !wasActive);
            }
        }

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.LossyScale, localPos);
            set
            {
                if (parentTransform == null)
                {
                    localPos = value;
                    return;
                }
                Vector3 v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.LossyScale;
                localPos = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        /// <summary>
        /// Unity's counterpart is the public lossyScale property; here it is internal.
        /// </summary>
        internal Vector3 LossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.LossyScale, localScl);

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value;
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRot.eulerAngles;
            set => localRot = Quaternion.Euler(value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal RectTransform ToRect()
        {
            var rect = new RectTransform { owner = owner, parentTransform = parentTransform, localPos = localPos, localRot = localRot, localScl = localScl };
            rect.children.AddRange(children);
            foreach (Transform child in children)
            {
                child.parentTransform = rect;
            }
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
            }
            owner.components[owner.components.IndexOf(this)] = rect;
            owner.transformComponent = rect;
            return rect;
        }
    }
}
