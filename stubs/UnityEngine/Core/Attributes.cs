// Stand-in for Unity's script attributes and small engine enums.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Runner")]

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped, unlike Unity, whose ContextMenu keeps it in its menuItem
        /// field.
        /// </summary>
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
    }

    public enum SendMessageOptions { DontRequireReceiver = 1 }

    public enum SystemLanguage { Unknown = 42 }

    public enum KeyCode { Escape = 27 }
}
