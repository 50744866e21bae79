// Stand-in for Lean Touch: the fingers on the screen and the down / up events the scripts hook.
// The host puts a finger down (never on the UI), moves it and lifts it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 ScreenPosition;

        float downTime;

        internal LeanFinger(Vector2 position)
        {
            ScreenPosition = position;
            downTime = Time.time;
        }

        /// <summary>Game time since the finger went down.</summary>
        public float Age => Time.time - downTime;
    }

    public static class LeanTouch
    {
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerUp;

        /// <summary>The fingers down.</summary>
        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        /// <summary>False: the host only puts fingers down off the UI.</summary>
        public static bool PointOverGui(Vector2 screenPosition)
        {
            return false;
        }

        public static LeanFinger FingerDown(Vector2 position)
        {
            LeanFinger finger = new LeanFinger(position);
            Fingers.Add(finger);
            OnFingerDown?.Invoke(finger);
            return finger;
        }

        public static void FingerMove(LeanFinger finger, Vector2 position)
        {
            finger.ScreenPosition = position;
        }

        /// <summary>Raises OnFingerUp while the finger is still in Fingers, then removes it.</summary>
        public static void FingerUp(LeanFinger finger)
        {
            OnFingerUp?.Invoke(finger);
            Fingers.Remove(finger);
        }
    }
}
