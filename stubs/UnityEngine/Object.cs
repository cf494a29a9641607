// Stand-in for the Unity engine (UnityEngine.Object): not Unity's code, only the members the QA layer calls.
// The scene is the list of live objects that GameObject.AddComponent puts in it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None
    }

    public class Object
    {
        /// <summary>
        /// Objects never leave this list, whereas Unity's results skip destroyed objects.
        /// </summary>
        private static readonly List<Object> scene = new List<Object>();

        public string name { get; set; }

        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode)
        {
            return scene.FindAll(type.IsInstanceOfType).ToArray();
        }

        internal static void AddToScene(Object obj)
        {
            scene.Add(obj);
        }
    }
}
