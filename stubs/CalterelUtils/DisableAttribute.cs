// Stand-in for the utils library: an inspector attribute that greys a field out.
using System;
using UnityEngine;

namespace CalterelUtils
{
    /// <summary>
    /// Greys the field out in the inspector while the owner type's static predicate method
    /// returns true for the edited object. Inspector only; nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisableAttribute : PropertyAttribute
    {
        public DisableAttribute(Type ownerType, string predicateMethodName)
        {
        }
    }
}
