/*
 * Copies elements one by one, in order, between managed and Il2Cpp lists and arrays. Each copy is
 * a new collection, so later edits do not reach the source. It also provides type helpers, either
 * through TryCast or by comparing Il2Cpp type objects.
 */
using System;
using System.Collections.Generic;

namespace DynamicMusic.Utils
{
    public static class Il2cppUtils
    {
        /// <summary>
        /// Builds a fresh managed list each call, so it does not track later changes to cpplist.
        /// </summary>
        public static List<T> Normalize<T>(this Il2CppSystem.Collections.Generic.List<T> cpplist)
        {
            List<T> result = new List<T>();
            for (int i = 0; i < cpplist.Count; i++)
            {
                result.Add(cpplist[i]);
            }
            return result;
        }
        public static Il2CppSystem.Collections.Generic.List<T> CppList<T>(this List<T> list)
        {
            Il2CppSystem.Collections.Generic.List<T> cpplist = new Il2CppSystem.Collections.Generic.List<T>();
            for (int index = 0; index < list.Count; index++)
            {
                cpplist.Add(list[index]);
            }
            return cpplist;
        }
        public static T[] ConvertFromIl2CppReferenceArray<T>(UnhollowerBaseLib.Il2CppArrayBase<T> il2CppArray)
        {
            T[] array = new T[il2CppArray.Length];
            for (int i = 0; i < il2CppArray.Length; i++)
            {
                array[i] = il2CppArray[i];
            }
            return array;
        }

        public static bool Convert<T, C>(T from, out C result)
        where T : UnhollowerBaseLib.Il2CppObjectBase
        where C : UnhollowerBaseLib.Il2CppObjectBase
        {
            // TryCast yields null when the object is not a C, and then the method returns false.
            result = from.TryCast<C>();
            return result != null;
        }

        public static bool IsType<C>(Il2CppSystem.Object from)
        where C : UnhollowerBaseLib.Il2CppObjectBase
        {
            // Compares exact types, so an object of a subclass of C gives false, unlike Convert.
            return UnhollowerRuntimeLib.Il2CppType.Of<C>().Equals(from.GetIl2CppType());
        }

        public static bool IsEquals<T>(Il2CppSystem.Object obj)
        {
            // Performs the same exact-type test as IsType, without the Il2CppObjectBase constraint
            // on T.
            return obj.GetIl2CppType().Equals(UnhollowerRuntimeLib.Il2CppType.Of<T>());
        }
    }

}
