/*
 * Keeps Unity components keyed by their instance ID, so each component is stored at most once.
 * Lookups by ID either throw or return null, and conversions expose the backing dictionary or
 * copies of its values and keys.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DynamicMusic.Utils {
    public class ComponentList<T> where T : Component {
        private Dictionary<int, T> m_comp_list;
        public static ComponentList<T> CreateNewList()
        {
            // Use this factory, because a plain new leaves the dictionary null.
            return new ComponentList<T>() { m_comp_list = new Dictionary<int, T>() };
        }

        public void Clear()
        {
            m_comp_list.Clear();
        }

        public T this[int key] {
            // Throws KeyNotFoundException for an unknown ID, whereas GetComponent returns null.
            get { return m_comp_list[key];}
        }

        public int Count {
            get { return m_comp_list.Count;}
        }
        public void Add(T component) { 
            int instanceID = component.GetInstanceID();
            // Adding a component that is already present is ignored.
            if (!m_comp_list.ContainsKey(instanceID)){
                m_comp_list.Add(instanceID, component);
            }
        }
        public T GetComponent(int instanceID){
            T t = default(T);
            m_comp_list.TryGetValue(instanceID, out t);
            return t;
        }
        public bool TryGetComponent(int instanceID, out T comp)
        {
            comp = GetComponent(instanceID);
            // False when the ID is unknown, because the lookup leaves comp as null.
            return comp != null;
        }
        public static implicit operator Dictionary<int,T>(ComponentList<T> componentList){
            // Returns the live dictionary, while the two List conversions build new copies.
            return componentList.m_comp_list;
        }
        public static implicit operator List<T>(ComponentList<T> componentList){
            return new List<T>(componentList.m_comp_list.Values);
        }
        public static implicit operator List<int>(ComponentList<T> componentList){
            return new List<int>(componentList.m_comp_list.Keys);
        }
        public void Remove(T component){
            m_comp_list.Remove(component.GetInstanceID());
        }
    }
}
