namespace TalsaVio.Content {
/// <summary>
/// The engine's layer-name lookups, run against the given table of layer names instead of the
/// project-wide one.
/// </summary>
public static class LayerMask {

  /// <summary>
  /// Names not in the table add nothing to the mask.
  /// </summary>
  public static int GetMask(string[] map, params string[] names) {
    int mask = 0;
    foreach( string name in names ) {
      int layer = NameToLayer(map, name);
      if( layer != -1 ) {
        mask |= 1 << layer;
      }
    }
    return mask;
  }

  public static string LayerToName(string[] map, int layer) {
    return layer >= 0 && layer < map.Length ? map[layer] : "";
  }

  public static int NameToLayer(string[] map, string name) {
    return System.Array.IndexOf(map, name);
  }

}
}
