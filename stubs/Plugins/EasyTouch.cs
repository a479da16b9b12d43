// Stand-in for the EasyTouch plug-in (HedgehogTeam.EasyTouch is not available here): touch and swipe events raised by the host.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public bool isOverGui;
        public Vector2 swipeVector;
    }

    public class EasyTouch
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void SwipeEndHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event SwipeEndHandler On_SwipeEnd;

        /// <summary>
        /// Events fire only when the host calls this method. EasyTouch raises them from real input.
        /// </summary>
        public static void RaiseTouchStart(Gesture gesture)
        {
            if (On_TouchStart != null)
            {
                On_TouchStart(gesture);
            }
        }

        public static void RaiseSwipeEnd(Gesture gesture)
        {
            if (On_SwipeEnd != null)
            {
                On_SwipeEnd(gesture);
            }
        }

        public static void ClearEvents()
        {
            On_TouchStart = null;
            On_SwipeEnd = null;
        }
    }
}
