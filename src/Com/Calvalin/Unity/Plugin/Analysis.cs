/*
 * Contract for an analytics back end. It is set up with an app key and a channel, then reports
 * events, level starts, finishes and failures, payments, and item purchases, uses and bonuses.
 */
using System;
using System.Collections.Generic;

namespace Com.Calvalin.Unity.Plugin {
    public interface Analysis {
        void Init(string appKey, string channel);
        void OnImportantEvent(string eventId, Dictionary<string, object> dic);
        void OnEvent(string eventId, Dictionary<string, object> dic);
        void StartLevel(string level);
        void FinishLevel(string level);
        void FailLevel(string level);
        /// <summary>
        /// Pay takes a total amount and a unit price separately, plus a numeric pay channel.
        /// </summary>
        void Pay(double money, String item, int number, double price, int payChannel);
        void Buy(String item, int number, double price);
        void Use(String item, int number, double price);
        void bonus(String item, int number, double price, int trigger);
    }
}
