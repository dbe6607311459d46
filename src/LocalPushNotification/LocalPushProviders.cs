/*
 * Implementations of ILocalPush for each platform. The Android one forwards every call to static
 * methods of a Java class through AndroidBridge, passing the push id as its integer value. The iOS
 * one has empty bodies, except that a repeat request logs an error.
 */
using UnityEngine;
using Acme;

namespace LocalPushNotification
{
    public class LocalPushAndroidProvider : ILocalPush
    {
        private readonly AndroidBridge _bridge;
        /// <summary>
        /// CancelAllPush stops ids 1 through this count by number, whichever LocalPushIDs values
        /// exist.
        /// </summary>
        private const int ID_COUNT = 6;

        [Zenject.Inject]
        public LocalPushAndroidProvider()
        {
            _bridge = new AndroidBridge(new AndroidJavaClass("com.acme.push.local.PushManager"));
        }

        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
            // The argument order and types must match the Java method: id, delay, title, message.
            _bridge.InvokeStatic("StartPush", (int)id, delay, title, message);
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay)
        {
            // Both delays are passed through unchanged, after the id and before the texts.
            _bridge.InvokeStatic("StartRepeatPush", (int)id, startDelay, repeatDelay, title, message);
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
            // The hour is forwarded unchanged to the Java side, which decides how to read it.
            _bridge.InvokeStatic("StartPushInTime", (int)id, hour, title, message);
        }

        public void CancelPush(LocalPushIDs id)
        {
            _bridge.InvokeStatic("StopPush", (int)id);
        }

        public void CancelAllPush()
        {
            for (var i = 1; i <= ID_COUNT; i++)
            {
                _bridge.InvokeStatic("StopPush", i);
            }
        }
    }

    public class LocalPushIOSPovider : ILocalPush, Zenject.IInitializable
    {
        public LocalPushIOSPovider()
        {
        }

        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
            
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay)
        {
            Debug.LogError("This method is not implemented. We are deeply sorry... Sorry...");
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
            
        }

        public void CancelPush(LocalPushIDs id)
        {
            
        }

        public void CancelAllPush()
        {
            
        }

        public void Initialize()
        {
  
        }
    }
}
