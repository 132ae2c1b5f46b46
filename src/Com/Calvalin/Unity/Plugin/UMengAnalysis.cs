/*
 * Sends analytics events, level progress and item or payment records from Unity to Java methods of
 * the same names on the Android player's current activity. Each sending method first drops the
 * call if its required string is null. It then opens the UnityPlayer class, fetches
 * currentActivity, calls the method by name and disposes both JNI handles. The two event methods
 * first flatten their dictionary into a one-level JSON object whose values are all strings, and
 * send it as a single string argument.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Com.Calvalin.Unity.Plugin {
	public class UMengAnalysis : Analysis {

		private const string TAG = "UMengAnalysis";

		public UMengAnalysis() {
		}

		public void Init(string appKey, string channel) {
			if(appKey == null) {
				return;
			}
			if (channel == null) {
				return;
			}
		}

		/// <summary>
		/// Builds the payload only from entries with a non-empty key. A null value becomes an empty
		/// string, and any other value becomes its ToString() text. Example: { "lv": 3, "": 1,
		/// "mode": null } gives an object where lv holds "3" and mode holds "", and the empty key
		/// is dropped. A null dic counts as empty, so the payload is an empty object.
		/// </summary>
		public void OnEvent(string eventId, Dictionary<string, object> dic) {
			if (eventId == null) {
				return;
			}
			if (dic == null) {
				dic = new Dictionary<string, object> ();
			}
			// This stays "{}" if building or serializing throws, because it is overwritten only
			// after the whole object is built. The event is then still sent with that empty
			// payload.
			string jsonStr = "{}";
			try {
				SimpleJson.JsonNode jNode = new SimpleJson.JsonNode (SimpleJson.NodeType.Object);
				foreach (KeyValuePair<string, object> pair in dic) {
					string key = pair.Key;
					if (key == null || key.Equals(string.Empty)) {
						continue;
					}
					if (pair.Value == null) {
						jNode.AddSubNode (pair.Key, new SimpleJson.JsonNode (string.Empty));
						continue;
					}
					jNode.AddSubNode (pair.Key, new SimpleJson.JsonNode(pair.Value.ToString()));
				}
				jsonStr = jNode.ToJson ();
			} catch (Exception e) {
				XLog.LogError (TAG, e.Message);
			}
			//  method name: onEvent
			//  param #1: java/lang/String
			//  param #2: java/lang/String
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("onEvent", eventId, jsonStr);
				}
			}
		}
		
		/// <summary>
		/// Follows the same payload rules as OnEvent: non-empty keys only, null values become empty
		/// strings, and "{}" is sent after an error. The result goes to onImportantEvent instead.
		/// </summary>
		public void OnImportantEvent(string eventId, Dictionary<string, object> dic) {
			if (eventId == null) {
				return;
			}
			if (dic == null){
				dic = new Dictionary<string, object>();
			}
			string jsonStr = "{}";
			try {
				SimpleJson.JsonNode jNode = new SimpleJson.JsonNode (SimpleJson.NodeType.Object);
				foreach (KeyValuePair<string, object> pair in dic) {
					string key = pair.Key;
					if (key == null || key.Equals(string.Empty)) {
						continue;
					}
					if (pair.Value == null) {
						jNode.AddSubNode (pair.Key, new SimpleJson.JsonNode (string.Empty));
						continue;
					}
					jNode.AddSubNode (pair.Key, new SimpleJson.JsonNode(pair.Value.ToString()));
				}
				jsonStr = jNode.ToJson ();
			} catch (Exception e) {
				XLog.LogError (TAG, e.Message);
			}

			//  method name: onImportantEvent
			//  param #1: java/lang/String
			//  param #2: java/lang/String
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("onImportantEvent", eventId, jsonStr);
				}
			}
		}
		
		/// <summary>
		/// A null level sends nothing. Any other string, including an empty one, is passed through
		/// unchanged.
		/// </summary>
		public void StartLevel(string level) {
			if (level == null) {
				return;
			}

			//  method name: startLevel
			//  param #1: java/lang/String
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("startLevel", level);
				}
			}
		}
		
		public void FinishLevel(string level) {
			if (level == null) {
				return;
			}
			//  method name: finishLevel
			//  param #1: java/lang/String
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("finishLevel", level);
				}
			}
		}
		
		public void FailLevel(string level) {
			if (level == null) {
				return;
			}

			//  method name: failLevel
			//  param #1: java/lang/String
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("failLevel", level);
				}
			}
		}
		
		/// <summary>
		/// Only item is checked. The doubles and ints are forwarded unchanged, and
		/// AndroidJavaObject.Call derives the Java signature from their C# types, so the activity's
		/// pay method must declare matching double and int parameters.
		/// </summary>
		public void Pay(double money, string item, int number, double price, int payChannel) {
			if (item == null) {
				return;
			}
			//  method name: pay
			//  param #1: double
			//  param #2: java/lang/String
			//  param #3: int
			//  param #4: double
			//  param #5: int
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("pay", money, item, number, price, payChannel);
				}
			}
		}
		
		public void Buy(string item, int number, double price) {
			if (item == null) {
				return;
			}
			//  method name: buy
			//  param #1: java/lang/String
			//  param #2: int
			//  param #3: double
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("buy", item, number, price);
				}
			}
		}
		
		public void Use(string item, int number, double price) {
			if (item == null) {
				return;
			}
			//  method name: use
			//  param #1: java/lang/String
			//  param #2: int
			//  param #3: double
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("use", item, number, price);
				}
			}
		}
		
		/// <summary>
		/// Follows the same pattern as Buy, with an extra int trigger forwarded to the activity's
		/// bonus method.
		/// </summary>
		public void bonus(string item, int number, double price, int trigger) {
			if (item == null) {
				return;
			}
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
					jo.Call ("bonus", item, number, price, trigger);
				}
			}
		}
	}
}
