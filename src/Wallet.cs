using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's currencies, kept in PlayerPrefs under "Wallet_" and the currency's name.
/// </summary>
public static class Wallet
{
    private static readonly Dictionary<string, int> _currencies = new Dictionary<string, int>();

    public static int GetCurrency(string currency)
    {
        if (!_currencies.ContainsKey(currency))
        {
            _currencies[currency] = PlayerPrefs.GetInt("Wallet_" + currency, 0);
        }
        return _currencies[currency];
    }

    public static void AddCurrency(string currency, int amount)
    {
        _currencies[currency] = GetCurrency(currency) + amount;
        PlayerPrefs.SetInt("Wallet_" + currency, _currencies[currency]);
    }

    /// <summary>
    /// Reads the stored amounts again (after saves were restored).
    /// </summary>
    public static void Load()
    {
        _currencies.Clear();
    }
}
