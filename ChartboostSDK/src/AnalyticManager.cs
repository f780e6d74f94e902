/*
 * Provides static pass-through methods that forward user ids, custom events and purchase
 * transactions to Unity Analytics. One overload builds the event dictionary from alternating key
 * and value arguments.
 */
using GameKit.Base;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticManager : Singleton<AnalyticManager>
{
    public static void SignIn(string userId)
    {
        Analytics.SetUserId(userId);
    }

    public static void Event(string eventName)
    {
        Analytics.CustomEvent(eventName);
    }

    public static void Event(string eventName, Vector3 position)
    {
        Analytics.CustomEvent(eventName, position);
    }

    public static void Event(string eventName, IDictionary<string, object> eventData)
    {
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void Event(string eventName, params object[] data)
    {
        IDictionary<string, object> tempDic = new Dictionary<string, object>();
        // data is read as key, value pairs; keys are converted with ToString, and a repeated key
        // keeps its last value. For ("a", 1, "b"), the pair a to 1 is stored and the unpaired "b"
        // is dropped because the loop stops at Length - 1.
        for (int i = 0; i < data.Length - 1; i += 2)
        {
            tempDic[data[i].ToString()] = data[i + 1];
        }
        Event(eventName, tempDic);
    }

    public static void Transaction(string productId, decimal amount, string currency)
    {
        Analytics.Transaction(productId, amount, currency);
    }

    public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
    {
        Analytics.Transaction(productId, amount, currency, receiptPurchaseData, signature);
    }
}
