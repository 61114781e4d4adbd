/*
 * Keeps items in a list ordered by a given comparison, with a hash set that rejects duplicates and
 * answers membership checks.
 */
using System.Collections.Generic;

namespace DravoVik.Utils.Collections {
  public class SortedSet<T> : IComparer<T> {
    private List<T> m_Contents;
    private HashSet<T> m_Members;

    private System.Comparison<T> Comparison { get; set; }

    public SortedSet(System.Comparison<T> comparison) {
      Comparison = comparison;
    }

    public void Add(T item) {
      if (!Contains(item)) {
        Contents.Insert(GetInsertionIndex(item), item);
        Members.Add(item);
      }
    }

    public void Remove(T item) {
      if (Contains(item)) {
        // List.Remove matches by equality, not by the comparison, and drops the first equal item.
        Contents.Remove(item);
        Members.Remove(item);
      }
    }

    public bool Contains(T item) {
      return Members.Contains(item);
    }

    public int Compare(T x, T y) {
      return Comparison(x, y);
    }

    public int GetInsertionIndex(T item) {
      int index = Contents.BinarySearch(item, this);
      // BinarySearch returns the bitwise complement of the insertion point when no equal-ranking
      // item exists; if one is found, its index is used, so the new item goes just before it.
      return index >= 0 ? index : ~index;
    }

    public List<T> Contents {
      get {
        m_Contents = m_Contents ?? new List<T>();
        return m_Contents;
      }
    }

    public HashSet<T> Members {
      get {
        m_Members = m_Members ?? new HashSet<T>();
        return m_Members;
      }
    }
  }
}
