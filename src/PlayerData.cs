/*
 * Keeps the player's currencies in memory, keyed by CurrencyEnum, and writes each change to
 * PlayerPrefs under the currency's name. Car and track unlock states are stored as plain
 * PlayerPrefs ints. The dictionary must be filled before any call, since lookups index it
 * directly. LoadAllCurrency overwrites only the values that have a saved key, and ClearData wipes
 * every pref and restores the start values.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlayerData
{
    public static Dictionary<CurrencyEnum, Currency> currencyDict = new Dictionary<CurrencyEnum, Currency>();

    public static void LoadAllCurrency()
    {
        foreach (Currency currency in currencyDict.Values)
        {
            if (PlayerPrefs.HasKey(currency.name))
                currency.currentValue = PlayerPrefs.GetInt(currency.name);
        }
    }

    public static void AddCurrency(CurrencyEnum currencyType, int amount)
    {
        Currency currency = currencyDict[currencyType];
        // Capped at the maximum: 8 of 10 plus 5 gives 10. A negative amount lowers the value with
        // no floor at zero.
        currency.currentValue = Mathf.Min(currency.currentValue + amount, currency.maxValue);
        PlayerPrefs.SetInt(currency.name, currency.currentValue);
    }

    public static bool DeductCurrency(CurrencyEnum currencyType, int amount)
    {
        return DeductCurrency(currencyDict[currencyType], amount);
    }

    public static bool DeductCurrency(Currency currency, int amount)
    {
        // With too little, it returns false and neither the value nor the save changes.
        if (currency.currentValue < amount)
            return false;

        currency.currentValue -= amount;
        PlayerPrefs.SetInt(currency.name, currency.currentValue);
        return true;
    }

    // States as MenuManager reads them: 0 locked, 1 unlocked, 2 bought.
    public static void Unlock(string name, int state)
    {
        PlayerPrefs.SetInt(name, state);
    }

    // True while the car or track of that name is still locked.
    public static bool CheckUnlock(string name)
    {
        // A name that was never saved reads as 0, so it counts as locked.
        return PlayerPrefs.GetInt(name) == 0;
    }

    public static void ClearData()
    {
        PlayerPrefs.DeleteAll();
        foreach (Currency currency in currencyDict.Values)
            currency.currentValue = currency.startValue;
    }
}
