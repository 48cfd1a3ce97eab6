public class Singletone<T> where T : class, new()
{
    static T _instance;

    // The one T, made on first use.
    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = new T();
            return _instance;
        }
    }
}
