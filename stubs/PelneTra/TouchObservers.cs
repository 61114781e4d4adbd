// Stand-in for the touch library: the observer interfaces the dispatcher and touch areas call.
namespace PelneTra
{
    /// <summary>
    /// Hears single touches from the TouchDispatcher. Returning true from OnTouchBegan binds the
    /// touch to this observer: its moves, end and cancel then come here only.
    /// </summary>
    public interface ISingleTouchObserver
    {
        bool OnTouchBegan(Touch touch);
        void OnTouchMoved(Touch touch);
        void OnTouchEnded(Touch touch);
        void OnTouchCancelled(Touch touch);
    }

    /// <summary>
    /// Also hears the touches that no observer has bound. Returning true binds the touch to this
    /// observer, which then gets the bound calls.
    /// </summary>
    public interface IUnboundSingleTouchObserver : ISingleTouchObserver
    {
        bool OnUnboundTouchBegan(Touch touch);
        bool OnUnboundTouchMoved(Touch touch);
        bool OnUnboundTouchEnded(Touch touch);
        bool OnUnboundTouchCancelled(Touch touch);
    }

    /// <summary>
    /// A component beside a TouchArea, told about the touches that area has claimed.
    /// </summary>
    public interface ITouchAreaObserver
    {
        void OnTouchDown(TouchArea touchArea, Touch touch);
        void OnTouchUp(TouchArea touchArea, Touch touch);
        void OnTouchEnter(TouchArea touchArea, Touch touch);
        void OnTouchExit(TouchArea touchArea, Touch touch);
        void OnTouchCancelled(TouchArea touchArea, Touch touch);
    }
}
