/*
 * Marks a serialized field with a base type, and converts types to assembly-qualified name strings
 * and back, with a null type giving an empty string and an empty key giving null.
 */
using UnityEngine;

namespace DravoVik.Utils.PropertyAttributes {
  public class SubclassAttribute : PropertyAttribute {
    public SubclassAttribute(System.Type baseType) {
      BaseType = baseType;
    }

    public System.Type BaseType { get; protected set; }

    public static string GetSerializedName(System.Type type) {
      return type == null ? string.Empty : type.AssemblyQualifiedName;
    }

    public static System.Type GetKeyType(string key) {
      return string.IsNullOrEmpty(key) ? null : System.Type.GetType(key);
    }
  }
}
