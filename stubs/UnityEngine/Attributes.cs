// Stand-in for the Unity engine (its script attributes): not Unity's code, only what the QA layer uses.
// The engine, and here the host program, runs each marked static method at the given point of start-up.
using System;

namespace UnityEngine
{
    public enum RuntimeInitializeLoadType
    {
        /// <summary>
        /// Unity's enum has more load points than this one.
        /// </summary>
        AfterAssembliesLoaded
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
