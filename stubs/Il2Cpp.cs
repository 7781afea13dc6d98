// Stand-in of the host: a plain replacement for the IL2CPP interop layer (UnhollowerBaseLib,
// UnhollowerRuntimeLib, Il2CppSystem) that the plug-in uses. Objects are plain managed objects;
// nothing here talks to a native runtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnhollowerBaseLib
{
    public class Il2CppObjectBase
    {
        public Il2CppObjectBase() { }

        public Il2CppObjectBase(IntPtr pointer) { }

        /// <summary>
        /// A managed "as" cast, giving null whenever the object is not already a T, whereas
        /// Unhollower's TryCast checks the native object's class and returns a new wrapper of T.
        /// </summary>
        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }

    public class Il2CppArrayBase<T> : IEnumerable<T>
    {
        private readonly T[] m_items;

        public Il2CppArrayBase(T[] items)
        {
            m_items = items;
        }

        public int Length => m_items.Length;
        public int Count => m_items.Length;

        public T this[int index] => m_items[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnhollowerRuntimeLib
{
    public static class ClassInjector
    {
        /// <summary>
        /// Each type injected so far, once.
        /// </summary>
        public static readonly List<Type> RegisteredTypes = new List<Type>();

        public static void RegisterTypeInIl2Cpp<T>() where T : class => RegisterTypeInIl2Cpp(typeof(T));

        public static void RegisterTypeInIl2Cpp(Type type)
        {
            if (!RegisteredTypes.Contains(type))
                RegisteredTypes.Add(type);
        }

        /// <summary>
        /// Gives a null pointer, whereas in Unhollower this allocates a native object of the
        /// injected class for the derived constructor to wrap.
        /// </summary>
        public static IntPtr DerivedConstructorPointer<T>() => IntPtr.Zero;

        public static void DerivedConstructorBody(UnhollowerBaseLib.Il2CppObjectBase objectBase) { }
    }

    public static class Il2CppType
    {
        public static Il2CppSystem.Type Of<T>() => new Il2CppSystem.Type(typeof(T));
    }
}

namespace Il2CppSystem
{
    public class Object : UnhollowerBaseLib.Il2CppObjectBase
    {
        public Object() { }
        public Object(IntPtr pointer) : base(pointer) { }

        public Type GetIl2CppType() => new Type(GetType());
    }

    public class Type : Object
    {
        private readonly System.Type m_type;

        public Type(System.Type type)
        {
            m_type = type;
        }

        public override bool Equals(object obj) => obj is Type other && other.m_type == m_type;
        public override int GetHashCode() => m_type.GetHashCode();
    }

    public class Action<T1, T2, T3> : Object
    {
        private readonly System.Action<T1, T2, T3> m_action;

        private Action(System.Action<T1, T2, T3> action)
        {
            m_action = action;
        }

        public static implicit operator Action<T1, T2, T3>(System.Action<T1, T2, T3> action) => new Action<T1, T2, T3>(action);
        public static Action<T1, T2, T3> operator +(Action<T1, T2, T3> a, Action<T1, T2, T3> b) => new Action<T1, T2, T3>(a?.m_action + b?.m_action);

        public void Invoke(T1 arg1, T2 arg2, T3 arg3) => m_action?.Invoke(arg1, arg2, arg3);
    }

    public class Action<T1, T2, T3, T4> : Object
    {
        private readonly System.Action<T1, T2, T3, T4> m_action;

        private Action(System.Action<T1, T2, T3, T4> action)
        {
            m_action = action;
        }

        public static implicit operator Action<T1, T2, T3, T4>(System.Action<T1, T2, T3, T4> action) => new Action<T1, T2, T3, T4>(action);
        public static Action<T1, T2, T3, T4> operator +(Action<T1, T2, T3, T4> a, Action<T1, T2, T3, T4> b) => new Action<T1, T2, T3, T4>(a?.m_action + b?.m_action);

        public void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4) => m_action?.Invoke(arg1, arg2, arg3, arg4);
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T> { }
}
