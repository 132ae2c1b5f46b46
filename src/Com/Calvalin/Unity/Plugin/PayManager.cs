/*
 * Bridges game payments between Unity C# and the Android activity. A lazily created singleton
 * component on a persistent GameObject forwards configuration, purchase requests and delivery
 * outcomes to Java methods of the same names on the UnityPlayer's current activity. In the other
 * direction, JSON strings passed into its PaySuccess, PayCancel and PayFail methods are parsed
 * into Trade objects and handed to each registered PayResultListener. Listeners must already be
 * registered when a result arrives, because dispatch only walks the list as it stands at that
 * moment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Com.Calvalin.Unity.Plugin {
	public sealed class PayManager : MonoBehaviour {
		public const string TAG = "PayManager";

		/// <summary>
		/// Cached component. Unity's Object truth test treats a destroyed component as false, so
		/// the getter resolves it again after destruction.
		/// </summary>
		private static PayManager instance;
		/// <summary>
		/// Name of the host GameObject. The getter reuses an active object with this name or
		/// creates a new one.
		/// </summary>
		private const string RECEIVER = "Receiver";
		public const int ALIPAY_WEB = 1;
		public const int ALIPAY_CLIENT = 2;
		public const int IOS_IAP = 3;
		public const int SMS_WIYUN = 4;
		public const int SMS_LIANTONG = 5;
		public const int ALIPAY_IOS = 6;
		public const int TAOBAO = 7;
		public const int SMS_YIDONG = 8;
		public const int SMS_DIANXIN = 9;
		public const int BAO_RUAN = 10;

		public const int KUAIYONG = 12;
		public const int MLD_LIANTONG = 13;
		public const int XIAOMI = 14;
		public const int NDUO = 15;
		public const int UNI_PAY = 16;
		public const int NIBIRU = 17;
		public const int YIDONG_MM = 18;
		public const int MDO=19;
		public const int MILI=20;
		public const int RUI_GAME_OFFLINE=21;

		/// <summary>
		/// Distinct listeners in registration order. Do not change it from inside a callback:
		/// result dispatch enumerates this List, and List enumeration throws
		/// InvalidOperationException when the list changes mid-loop.
		/// </summary>
		private List<PayResultListener> listeners = new List<PayResultListener> ();

		private PayManager() {
		}
		/// <summary>
		/// Returns the cached component while it is alive. Otherwise it finds an active GameObject
		/// named Receiver (GameObject.Find skips inactive ones) or creates one, reuses a PayManager
		/// already on it or adds one, and marks the object to survive scene loads. Like all Unity
		/// object APIs, it must run on the main thread.
		/// </summary>
		public static PayManager Instance {
			get {
				if(instance){
					return instance;
				}
				GameObject go = GameObject.Find (RECEIVER);
				if (!go) {
					go = new GameObject (RECEIVER);
				}
				PayManager t = go.GetComponent<PayManager> ();
				if (t) {
					instance = t;
				}else{
					instance = go.AddComponent<PayManager>();
				}

				GameObject.DontDestroyOnLoad (go);
				return instance;
			}
		}

		public void AddPayResultListener(PayResultListener listener) {
			// The Contains check keeps one entry per listener, so registering twice still gives
			// one callback per result.
			if (!listeners.Contains (listener)) {
				listeners.Add (listener);
			}
		}

		public void RemovePayResultListener(PayResultListener listener) {
			if (listeners.Contains (listener)) {
				listeners.Remove (listener);
			}
		}

		/// <summary>
		/// Forwards the value unchanged to setCheckInterval. Like every Java call here, it needs
		/// the Android player and a public method on the activity with this name and matching
		/// parameter types; otherwise AndroidJavaException is thrown at runtime.
		/// </summary>
		public void SetCheckInterval(int time) {
			// Both JNI handles are disposed when the using blocks end, so each call fetches the
			// current activity afresh.
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("setCheckInterval", time);
				}
			}
		}

		public void SetPayTimeout(int timeout)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (var jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					jo.Call("setPayTimeout", timeout);
				}
			}
		}

		/// <summary>
		/// All three strings are required. If any is null the method returns silently and nothing
		/// reaches the activity.
		/// </summary>
		public void SetAliConfig(string partnerId, string sellerId, string rsaPrivateKey) {
			if (partnerId == null) {
				return;
			}
			if (sellerId == null) {
				return;
			}
			if (rsaPrivateKey == null) {
				return;
			}
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("setAlipayConfig", partnerId,sellerId,rsaPrivateKey);
				}
			}
		}

		/// <summary>
		/// Only productId, productName and productDesc are replaced with empty strings when null.
		/// price, outTradeNo, notifyUrl, extra and json are forwarded exactly as given, and nothing
		/// is returned to the caller.
		/// </summary>
		public void Pay(string productId, string productName, string productDesc, string price, string outTradeNo, int payChannel, string notifyUrl, string extra, string json) {
			if (productId == null) {
				productId = string.Empty;
			}
			if (productName == null) {
				productName = string.Empty;
			}
			if (productDesc == null) {
				productDesc = string.Empty;
			}

			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("mgrPay", productId, productName, productDesc, price, outTradeNo, payChannel, notifyUrl, extra, json);
				}
			}
		}
        
        /// <summary>
		/// 发货
		/// </summary>
		public void PostTrade(string outTradeNo) {
			// Logged before the null check, so a null trade number still writes this line but
			// sends nothing to Java.
			XLog.Log (TAG, "发货完成");
			if (outTradeNo == null) {
				return;
			}
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("postTrade", outTradeNo);
				}
			}
		}

		/// <summary>
		/// 发货失败
		/// </summary>
		public void PostTradeFail(string outTradeNo) {
			// Same ordering as PostTrade: the log line is written even when a null trade number
			// stops the Java call.
			XLog.Log (TAG, "发货失败");
			if (outTradeNo == null) {
				return;
			}
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					jo.Call("postTradeFail", outTradeNo);
				}
			}
		}

		/// <summary>
		/// Parses json into one new Trade and passes that same instance to each listener in order,
		/// so a listener that modifies it affects the listeners after it. An exception from parsing
		/// or from a listener stops the remaining dispatch.
		/// </summary>
		public void PaySuccess(string json) {
			XLog.Log(TAG, "支付成功," + json);
			Trade t = new Trade ();
			t.FromJson (json);
			foreach (PayResultListener listener in listeners) {
				listener.PaySuccess (t);
			}
		}

		public void PayCancel(string json) {
			XLog.Log(TAG, "支付取消," + json);
			Trade t = new Trade ();
			t.FromJson (json);
			foreach (PayResultListener listener in listeners) {
				listener.PayCancel (t);
			}
		}

		public void PayFail(string json) {
			XLog.Log(TAG, "支付失败," + json);
			Trade t = new Trade ();
			t.FromJson (json);
			foreach (PayResultListener listener in listeners) {
				listener.PayFail (t);
			}
		}

		/// <summary>
		/// A key missing from the JSON leaves its property at the default: null for strings and 0
		/// for numbers. For State, 0 equals STATE_CREATE.
		/// </summary>
		public class Trade {
			public string ProductId{get; set;}
			public string ProductName{ get; set; }
			public string ProductDesc{ get; set; }
			public string Price{ get; set; }
			public string TradeNo{ get; set; }
			public string OutTradeNo{ get; set; }
			public int State{ get; set; }
			public int PayChannel{ get; set; }
			public long CreateTime{ get; set; }
			public string Extra{ get; set; }
			public int NotifyTimes{ get; set; }
			public string Reason{ get; set; }
			public string Receipt{ get; set; }

			public const int STATE_CREATE = 0;//新建
			public const int STATE_PAYED = 1;//支付完成
			public const int STATE_CANCELED = 2;//支付取消
			public const int STATE_FAILED = 3;//支付失败
			public const int STATE_POSTED = 4;//已经发货
			public const int STATE_POST_FAILED = 5;//发货失败
			public const int STATE_CANCEL_FINISHED = 6;//取消存储完成
			public const int STATE_FAIL_FINISHED = 7;//失败存储完成
			public const int STATE_TIMEOUT_FINISH = 8;//超时已经完成
			/// <summary>
			/// Looks up each known key in the parsed object and converts it through JsonNode's
			/// explicit casts. Calling this twice on one Trade merges the results: keys absent the
			/// second time keep their first values.
			/// </summary>
			public void FromJson(string json) {
				SimpleJson.JsonNode jNode = SimpleJson.JsonNode.FromJson (json);
				SimpleJson.JsonNode node = jNode ["productId"];
				if (node != null) {
					ProductId = (string)node;
				}
				node = jNode ["productName"];
				if (node != null) {
					ProductName = (string)node;
				}
				node = jNode ["productDesc"];
				if (node != null) {
					ProductDesc = (string)node;
				}
				node = jNode ["price"];
				if (node != null) {
					Price = (string)node;
				}
				node = jNode ["tradeNo"];
				if (node != null) {
					TradeNo = (string)node;
				}
				node = jNode ["outTradeNo"];
				if (node != null) {
					OutTradeNo = (string)node;
				}
				node = jNode ["state"];
				if (node != null) {
					State = (int)node;
				}
				node = jNode ["payChannel"];
				if (node != null) {
					PayChannel = (int)node;
				}
				node = jNode ["createTime"];
				if (node != null) {
					CreateTime = (long)node;
				}
				node = jNode ["extra"];
				if (node != null) {
					Extra = (string)node;
				}
				node = jNode ["notifyTimes"];
				if (node != null) {
					NotifyTimes = (int)node;
				}
				node = jNode ["reason"];
				if (node != null) {
					Reason = (string)node;
				}
				node = jNode ["receipt"];
				if (node != null) {
					Receipt = (string)node;
				}
			}
		}

		/// <summary>
		/// Implemented by game code and registered through AddPayResultListener. Each method
		/// receives the parsed Trade for one result.
		/// </summary>
		public interface PayResultListener {
			void PaySuccess(Trade trade);
			void PayCancel(Trade trade);
			void PayFail(Trade trade);
		}
	}
}
