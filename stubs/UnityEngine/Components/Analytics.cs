// Stand-in for Unity's UnityEngine.Analytics.Analytics: nothing is sent. Each call is recorded in `events` as
// "name {k=v,...}" and printed to stdout as "[Analytics] name {k=v,...}".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// This stub's AnalyticsResult has only Ok, so every call reports success; Unity's enum also
    /// has failure values such as NotInitialized and TooManyItems.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static readonly List<string> events = new List<string>();

        public static AnalyticsResult SetUserId(string userId)
        {
            return Record("SetUserId", new Dictionary<string, object> { { "userId", userId } });
        }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return Record(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
        {
            return Record(customEventName, new Dictionary<string, object> { { "position", position } });
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return Record(customEventName, eventData);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return Transaction(productId, amount, currency, null, null);
        }

        /// <summary>
        /// The signature argument is ignored here, and only the receipt is recorded.
        /// </summary>
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            var data = new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } };
            if (receiptPurchaseData != null)
            {
                data["receipt"] = receiptPurchaseData;
            }
            return Record("Transaction", data);
        }

        static AnalyticsResult Record(string name, IDictionary<string, object> data)
        {
            var pairs = data == null ? Enumerable.Empty<string>() : data.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            var line = name + " {" + string.Join(",", pairs) + "}";
            events.Add(line);
            Console.WriteLine("[Analytics] " + line);
            return AnalyticsResult.Ok;
        }
    }
}
