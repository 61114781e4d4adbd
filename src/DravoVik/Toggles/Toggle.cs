/*
 * Shows at most one child of its transform, the one at ActiveIndex, and switches to another on
 * ToggleNext. Cycle mode steps to the next index and wraps, e.g. index 2 of 3 children goes to 0;
 * Random mode picks a different child at random.
 */
using UnityEngine;

namespace DravoVik.Toggles {
  public class Toggle : MonoBehaviour {
    public enum Modes {
      Cycle,
      Random
    }

    [SerializeField] public Modes Mode;

    public int StartingIndex { get; set; }

    private int ActiveIndex { get; set; }
    private int ChildCount { get { return Transform.childCount; } }
    
    private void Start() {
      if (Mode == Modes.Random) {
        ActiveIndex = RandomChild(false);
      } else {
        // StartingIndex takes effect only if it is set before Start runs.
        ActiveIndex = StartingIndex;
      }

      UpdateChildren();
    }

    public int RandomChild(bool avoidRepeats = true) {
      int index = Random.Range(0, ChildCount);
      if (avoidRepeats) {
        while (index == ActiveIndex) {
          index = Random.Range(0, ChildCount);
        }
      }

      return index;
    }

    public void ToggleNext() {
      if (ChildCount > 0) {
        switch(Mode) {
          case Modes.Cycle:
            ActiveIndex = (ActiveIndex + 1) % ChildCount;
            UpdateChildren();
          break;

          case Modes.Random:
            // With a single child, RandomChild could never find an index other than the active
            // one, so a new pick is requested only when there are at least two.
            if (ChildCount > 1) {
              ActiveIndex = RandomChild();
            }

            UpdateChildren();
          break;
        }
      }
    }

    public Transform Transform {
      get {
        return transform;
      }
    }

    private void UpdateChildren() {
      for (int i = 0; i < ChildCount; i++) {
        Transform.GetChild(i).gameObject.SetActive(i == ActiveIndex);
      }
    }
  }
}
