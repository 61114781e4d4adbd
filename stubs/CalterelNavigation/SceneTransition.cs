// Stand-in for the navigation library: one scene change, handed to the transition hooks and events.
namespace CalterelNavigation
{
    /// <summary>
    /// One scene change; it carries nothing here.
    /// </summary>
    public class SceneTransition
    {
    }
}
