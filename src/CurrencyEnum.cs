/// <summary>
/// Keys of PlayerData.currencyDict naming the player's three currencies.
/// </summary>
public enum CurrencyEnum
{
    Money,
    Energy,
    Exp
}
