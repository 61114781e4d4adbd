using System;
using Touch = PelneTra.Touch;

namespace DravoVik.Core
{
    /// <summary>
    /// Reaches an item's Grabbable through IGrabbable; items without one give null and no-ops.
    /// </summary>
    public static class GrabbableUtil
    {
        public static Grabbable GetGrabbable(this object item)
        {
            // Goes through IGrabbable.Grabbable, never an IsGrabbed of the item, so PanGrabber's
            // IsGrabbed can call this.
            return item is IGrabbable ? (item as IGrabbable).Grabbable : null;
        }

        public static bool IsGrabbed(this object item)
        {
            var grabbable = GetGrabbable(item);
            return grabbable && grabbable.IsGrabbed;
        }

        public static void AddGrabAction(this object item, Action<Grabbable, Touch> action)
        {
            var grabbable = GetGrabbable(item);
            if (grabbable) grabbable.OnGrab += action;
        }

        public static void RemoveGrabAction(this object item, Action<Grabbable, Touch> action)
        {
            var grabbable = GetGrabbable(item);
            if (grabbable) grabbable.OnGrab -= action;
        }

        public static void AddReleaseAction(this object item, Action<Grabbable, Touch> action)
        {
            var grabbable = GetGrabbable(item);
            if (grabbable) grabbable.OnRelease += action;
        }

        public static void RemoveReleaseAction(this object item, Action<Grabbable, Touch> action)
        {
            var grabbable = GetGrabbable(item);
            if (grabbable) grabbable.OnRelease -= action;
        }
    }
}
