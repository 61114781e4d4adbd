// Stand-in for the utils library: a pool of components kept as children of the pool.
using System.Collections.Generic;
using UnityEngine;

namespace CalterelUtils
{
    /// <summary>
    /// Holds items of type T that are children of the pool object. Depool takes one out to the
    /// scene root and activates it; Repool puts it back under the pool, hidden.
    /// </summary>
    public abstract class AbstractComponentPool<T> : MonoBehaviour where T : Component
    {
        private Stack<T> m_Items;

        // Filled from the pool's children on first use, so it works whatever order the scene was
        // built in (derived pools declare their own Start).
        private Stack<T> Items
        {
            get
            {
                if (m_Items == null)
                {
                    m_Items = new Stack<T>();
                    foreach (Transform child in transform)
                    {
                        T item = child.GetComponent<T>();
                        if (item) m_Items.Push(item);
                    }
                }
                return m_Items;
            }
        }

        /// <summary>An item out of the pool and active, or null when the pool is empty.</summary>
        public T Depool()
        {
            if (Items.Count == 0) return null;
            T item = Items.Pop();
            item.transform.SetParent(null, true);
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>Gives an item back: it goes under the pool, inactive.</summary>
        public void Repool(T item)
        {
            item.gameObject.SetActive(false);
            item.transform.SetParent(transform, true);
            Items.Push(item);
        }
    }
}
