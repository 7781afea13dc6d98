/*
 * Adds GameObject extension helpers. They test for a component by comparing the matching
 * GetComponent lookup against null, and they collect the object's children.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DynamicMusic.Utils
{
    public static class ComponentUtils {
        public static bool HasComponent<T>(this GameObject gameObject){
            return gameObject.GetComponent<T>() != null;
        }
        public static bool HasComponentInChildren<T>(this GameObject gameObject){
            return gameObject.GetComponentInChildren<T>() != null;
        }
        public static bool HasComponentInParent<T>(this GameObject gameObject){
            return gameObject.GetComponentInParent<T>() != null;
        }
        public static List<GameObject> GetChildren(this GameObject gameObject){
            List<GameObject> list = new List<GameObject>();
            // Collects only direct children, in transform index order, not grandchildren.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                list.Add(gameObject.transform.GetChild(i).gameObject);
            }
            return list;
        }
    }
}
