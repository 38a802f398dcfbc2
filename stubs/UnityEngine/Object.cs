// Stand-in for the Unity engine, which is not to be had here: objects, game objects and components,
// with only the members that the scripts, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// A copy of the original, as the engine makes one.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)original.Copy();
        }

        /// <summary>
        /// Destroys at once, sending OnDestroy to each script it takes with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.Destroyed();
        }

        protected virtual Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        internal virtual void Destroyed()
        {
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Adds the components that the type's RequireComponent names first; a script gets Awake at once.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)_components.FirstOrDefault(component => component is T);
        }

        private Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!_components.Any(required.type.IsInstanceOfType))
                {
                    AddComponent(required.type);
                }
            }

            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            _components.Add(component);
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null)
            {
                Host.Add(script);
                script.SendMessage("Awake");
            }
            return component;
        }

        internal override void Destroyed()
        {
            foreach (Component component in _components)
            {
                component.Destroyed();
            }
            _components.Clear();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine up to its first yield now, and the rest on later frames of the host's loop.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartRoutine(routine);
        }

        /// <summary>
        /// Calls the script's own method of that name, public or not, as the engine does with Awake, Start,
        /// Update, LateUpdate and OnDestroy.
        /// </summary>
        internal void SendMessage(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }

        internal override void Destroyed()
        {
            Host.Remove(this);
            SendMessage("OnDestroy");
        }
    }
}
