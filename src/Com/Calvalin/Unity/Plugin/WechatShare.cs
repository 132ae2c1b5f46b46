/*
 * Sends share requests to the current Android activity and passes share results on to registered
 * listeners. The Instance property finds or creates a GameObject named Receiver, attaches this
 * component to it and keeps it across scene loads. SharePic and ShareWebpage replace null
 * arguments with defaults and then call sharePic or shareWebpage on UnityPlayer.currentActivity.
 * ShareSuccess, ShareCancel and ShareFail receive the share type as a string, parse it and pass
 * the integer to every listener in the order they were added.
 */
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

namespace Com.Calvalin.Unity.Plugin
{
    public class WechatShare : MonoBehaviour
    {
        private const string TAG = "WechatShare";
        private const string RECEIVER = "Receiver";
        /// <summary>
        /// Share type codes, which callers can compare with the type passed to listener callbacks.
        /// </summary>
        public const int SHARE_TYPE_TXT = 1;
        public const int SHARE_TYPE_PIC = 2;
        public const int SHARE_TYPE_WEB = 3;

        /// <summary>
        /// Cast to int and passed as the last argument to the activity's share methods: 0 for
        /// WxSceneSession, 1 for WxSceneTimeline.
        /// </summary>
        public enum Scene
        {
            WxSceneSession = 0,
            WxSceneTimeline = 1,
        }

        private static WechatShare instance;

        
        /// <summary>
        /// AddShareResultListener keeps this list free of duplicates. Callbacks must not add or
        /// remove listeners, because changing the list during the foreach throws.
        /// </summary>
        private readonly List<WechatShareResultListener> listeners = new List<WechatShareResultListener>();
        
        private WechatShare() { }

        public interface WechatShareResultListener
        {
            void ShareSuccess(int type);

            void ShareCancel(int type);

            void ShareFail(int type);
        }

        public static WechatShare Instance
        {
            get
            {
                // Unity's overloaded bool test is false both for null and for a destroyed
                // component, so a destroyed instance is looked up again.
                if (instance)
                {
                    return instance;
                }
                var receiver = GameObject.Find(RECEIVER);
                if (!receiver)
                {
                    receiver = new GameObject(RECEIVER);
                }
                var wechat = receiver.GetComponent<WechatShare>();
                if (wechat)
                {
                    instance = wechat;
                }
                else
                {
                    instance = receiver.AddComponent<WechatShare>();
                }
                // Keeps the Receiver object, and with it the listener list, alive across scene
                // loads.
                DontDestroyOnLoad(receiver);
                return instance;
            }
        }

        public void ShareSuccess(string typeStr)
        {
            XLog.Log(TAG, "分享成功," + typeStr);
            // int.Parse runs after the log line and throws on null or non-numeric text, so no
            // listener is notified in that case; for example, "2" gives type 2.
            var type = int.Parse(typeStr);
            foreach (var wechatShareResultListener in listeners)
            {
                wechatShareResultListener.ShareSuccess(type);
            }
        }

        public void ShareCancel(string typeStr)
        {
            XLog.Log(TAG, "分享取消," + typeStr);
            var type = int.Parse(typeStr);
            foreach (var wechatShareResultListener in listeners)
            {
                wechatShareResultListener.ShareCancel(type);
            }
        }

        public void ShareFail(string typeStr)
        {
            XLog.Log(TAG, "分享失败," + typeStr);
            var type = int.Parse(typeStr);
            foreach (var wechatShareResultListener in listeners)
            {
                wechatShareResultListener.ShareFail(type);
            }
        }

        public void AddShareResultListener(WechatShareResultListener listener)
        {
            // Duplicates are ignored, so each listener gets at most one callback per result.
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveShareResultListener(WechatShareResultListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        public void RegisterApp(string appId)
        {
            if (appId == null)
            {
                return;
            }

            try
            {
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
            
        }

        public void SharePic(string path, string title, string desc, string thumb, Scene scene)
        {
            XLog.Log(TAG, "分享图片");
            var s = (int) scene;
            if (path == null)
            {
                path = string.Empty;
            }

            if (title == null)
            {
                title = string.Empty;
            }

            if (desc == null)
            {
                desc = string.Empty;
            }

            // A missing thumbnail falls back to the name thumb.png, and the other strings become
            // empty, so the Java call never receives null.
            if (thumb == null)
            {
                thumb = "thumb.png";
            }
            try
            {
                // Gets the current activity through UnityPlayer and calls its sharePic with path,
                // title, desc, thumb and the scene number; the using blocks dispose of both Java
                // handles.
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        activity.Call("sharePic", path, title, desc, thumb, s);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Bridge errors, for example a missing Java class or method, are only logged and
                // are not rethrown.
                Debug.LogError(ex.Message);
            }
        }

        public void ShareWebpage(string url, string title, string desc, string thumb, Scene scene)
        {
            XLog.Log(TAG, "分享网页");
            var s = (int) scene;
            if (url == null)
            {
                url = string.Empty;
            }

            if (title == null)
            {
                title = string.Empty;
            }

            if (desc == null)
            {
                desc = string.Empty;
            }

            if (thumb == null)
            {
                thumb = "thumb.png";
            }
            try
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        // Same bridge call as SharePic, aimed at shareWebpage with url in place of
                        // path.
                        activity.Call("shareWebpage", url, title, desc, thumb, s);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }
}
