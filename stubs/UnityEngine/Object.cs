// Stand-in for Unity's UnityEngine.Object (engine not available here).
namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// Only single-argument forms exist here. Unity's Instantiate also has overloads taking a
        /// parent, position and rotation, and its Destroy takes an optional delay in seconds.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Clone(original);
        public static void Destroy(Object obj) => PlayerLoop.Destroy(obj, false);
        public static void DestroyImmediate(Object obj) => PlayerLoop.Destroy(obj, true);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parentTransform != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + go.name);
            }
            else if (go != null)
            {
                go.keepOnLoad = true;
            }
        }
    }
}
