using System;
using System.Globalization;
using UnityEngine;

public static class RechargeTimeManager
{
    // Seconds it takes for one point of energy to come back.
    public const int rechargeInterval = 300;
    // When the last point came back (or the count began), kept so that time the game was closed counts.
    const string lastRechargeKey = "LastEnergyRecharge";

    // Gives back the points whose intervals have passed and returns the share of the current
    // interval that has passed. At the maximum nothing is counted.
    public static float GetFillAmountUntilNextRecharge()
    {
        Currency energy = PlayerData.currencyDict[CurrencyEnum.Energy];
        if (energy.currentValue >= energy.maxValue)
        {
            PlayerPrefs.DeleteKey(lastRechargeKey);
            return 0;
        }

        DateTime now = DateTime.UtcNow;
        if (!PlayerPrefs.HasKey(lastRechargeKey))
            PlayerPrefs.SetString(lastRechargeKey, now.ToString("o"));

        DateTime lastRecharge = DateTime.Parse(PlayerPrefs.GetString(lastRechargeKey), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        int points = (int)((now - lastRecharge).TotalSeconds / rechargeInterval);
        if (points > 0)
        {
            PlayerData.AddCurrency(CurrencyEnum.Energy, points);
            lastRecharge = lastRecharge.AddSeconds(points * rechargeInterval);
            PlayerPrefs.SetString(lastRechargeKey, lastRecharge.ToString("o"));
        }
        return (float)((now - lastRecharge).TotalSeconds / rechargeInterval);
    }
}
