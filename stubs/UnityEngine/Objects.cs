// Stand-in for the Unity engine's object model (Object, Component, GameObject, MonoBehaviour,
// ScriptableObject). There is no engine loop: whoever plays the engine's part adds components to
// a GameObject and sends it the messages (Awake, Start, Update, LateUpdate, OnGUI, OnDestroy).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Nothing is held by an engine here, so there is nothing to free.
        /// </summary>
        public static void Destroy(Object obj)
        {
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : class
        {
            return this.gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = this.name;
            this.components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in this.components)
            {
                if (component is T match)
                    return match;
            }
            return null;
        }

        /// <summary>
        /// Calls the named method, public or not, on each component that has it, as the engine
        /// calls its messages.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in this.components.ToArray())
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method == null)
                        continue;
                    try
                    {
                        method.Invoke(component, null);
                    }
                    catch (TargetInvocationException exception)
                    {
                        ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                    }
                    break;
                }
            }
        }
    }
}
