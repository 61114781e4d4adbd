/*
 * Marks a serialized field with an object type and an interface its value should also implement,
 * for a property drawer to read.
 */
using UnityEngine;

namespace DravoVik.Utils.PropertyAttributes {
  public class ImplementsAttribute : PropertyAttribute {
    public ImplementsAttribute(System.Type objectType, System.Type interfaceType) {
      ObjectType = objectType;
      InterfaceType = interfaceType;
    }

    public System.Type ObjectType { get; protected set; }
    public System.Type InterfaceType { get; protected set; }
  }
}
