// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool selfActive = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal bool placeholder;
        internal int placeholderDepth;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.owner = this;
            this.components.Add(transformComponent);
            PlayerLoop.AddRoot(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transformComponent.parentTransform;
                return selfActive && !destroyed && (parent == null ? !isAsset : parent.owner.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (value == selfActive)
            {
                return;
            }
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy)
            {
                PlayerLoop.ActivationChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform) && transformComponent is RectTransform)
            {
                return transformComponent;
            }
            if (type == typeof(RectTransform))
            {
                return transformComponent.ToRect();
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name);
                return null;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            PlayerLoop.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            // Where Unity gives null for a missing component, an object flagged placeholder gets a
            // concrete Component type added and returned.
            return AddForPlaceholder<T>();
        }

        public T GetComponentInChildren<T>()
        {
            T found = FindInChildren<T>(this);
            return found != null ? found : AddForPlaceholder<T>();
        }

        private static T FindInChildren<T>(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            foreach (Transform child in go.transformComponent.children)
            {
                T found = child.owner.activeInHierarchy ? FindInChildren<T>(child.owner) : default;
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        private T AddForPlaceholder<T>()
        {
            Type type = typeof(T);
            if (!placeholder || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                return default;
            }
            return (T)(object)AddComponent(type);
        }
    }
}
