using System;
using UnityEngine;

namespace UnityEngineEx
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Calls the action with the object's component, if there is one
        /// </summary>
        public static void SafeAccessComponentNw<T>(this GameObject go, Action<T> action) where T : Component
        {
            var component = go.GetComponent<T>();
            if (component != null)
            {
                action(component);
            }
        }
    }
}
