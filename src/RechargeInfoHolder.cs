/*
 * Lazily loads and caches a recharge configuration holding lists of names, flags, display names,
 * prices, coin amounts and codes.
 */
using System.Collections.Generic;
using UnityEngine;

public class RechargeInfoHolder : MonoBehaviour
{
    private static RechargeInfoHolder _instance;

    public List<string> Name;
    public List<bool> Open;
    public List<string> DisplayName;
    public List<float> Price;
    public List<int> Coin;
    public List<string> Code;

    public static RechargeInfoHolder Instance
    {
        get
        {
            // If the load fails, the field stays null, so the next access tries again.
            return _instance ?? (_instance = Resources.Load<RechargeInfoHolder>("RechargeInfoHolder"));
        }
    }
}
