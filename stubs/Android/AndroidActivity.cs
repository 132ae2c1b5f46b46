// Stand-in for the Android host (outside code): the Java bridge and the game's activity with its billing, share and
// analytics SDKs. It logs each call; billing answers unpaid and sharing fails, as with no store or share app.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public virtual void Call(string methodName, params object[] args)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaClass(string className)
        {
            _className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            return _className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? (T)(object)AndroidActivity.Current : default(T);
        }
    }

    public class AndroidActivity : AndroidJavaObject
    {
        public static readonly AndroidActivity Current = new AndroidActivity();

        /// <summary>Every call as "method(arg, ...)", oldest first.</summary>
        public static readonly List<string> Calls = new List<string>();

        public override void Call(string methodName, params object[] args)
        {
            var call = methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(call);
            Debug.Log("[Activity] " + call);
            var receiver = GameObject.Find("Receiver");
            switch (methodName)
            {
                case "mgrPay":
                    // productId, productName, productDesc, price, outTradeNo, payChannel, notifyUrl, extra, json
                    var trade = new Dictionary<string, object>
                    {
                        ["productId"] = args[0], ["productName"] = args[1], ["productDesc"] = args[2], ["price"] = args[3],
                        ["outTradeNo"] = args[4], ["payChannel"] = args[5], ["extra"] = args[7], ["state"] = 3,
                        ["createTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["reason"] = "not paid",
                    };
                    receiver?.SendMessage("PayFail", JsonSerializer.Serialize(trade));
                    break;
                case "sharePic":
                    receiver?.SendMessage("ShareFail", "2");
                    break;
                case "shareWebpage":
                    receiver?.SendMessage("ShareFail", "3");
                    break;
            }
        }
    }
}
