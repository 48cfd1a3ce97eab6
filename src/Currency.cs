public class Currency
{
    // The key the currency is saved under.
    public string name;
    public int currentValue;
    public int maxValue;
    // The value it was created with, which ClearData puts back.
    public int startValue;

    public Currency(string name, int value, int maxValue)
    {
        this.name = name;
        currentValue = value;
        this.maxValue = maxValue;
        startValue = value;
    }
}
