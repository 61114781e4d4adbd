using System.Collections.Generic;
using UnityEngine;
using DravoVik.Sockets;

namespace DravoVik.Spots {

public class SpotMessageRouterUtil {
  #region SpotMessageRouter

  public static SpotMessageRouter GetRouter(object item) {
    // Returns null for objects that do not implement ISpotMessageRouter,
    // including null.
    return (item is ISpotMessageRouter) ? (item as ISpotMessageRouter).SpotMessageRouter : null;
  }

  /// <summary>
  /// Gets <see cref="SpotMessageRouter"/> instances in the given <paramref name="root"/> transform and
  /// all its child transforms' sockets, if any.
  /// </summary>
  /// <param name="root">The root object to get the nested instances of <see cref="SpotMessageRouter"/>.</param>
  /// <remarks>
  /// It's not concerned with where the instances are found in the child hierarchy. Children <see cref="Socket"/>
  /// transforms are to be handled by the caller.
  /// </remarks>
  public static List<SpotMessageRouter> GetNestedRouters(object root) {
    var ret = new List<SpotMessageRouter>();

    var rootRouter = GetRouter(root);
    var rootSocket = SocketUtil.GetSocket(root);

    if (rootRouter) {
      ret.Add(rootRouter);
    }

    if (rootSocket) {
      // Get nested routers
      foreach (var socketable in rootSocket.GetContents()) {
        // Recurses through socket contents, so routers come back depth-first with the root first.
        ret.AddRange(GetNestedRouters(socketable));
      }
    }

    return ret;
  }

  #endregion
}

} // namespace DravoVik.Spots
