/// <summary>
/// Creates one instance of T per closed type the first time Instance is read. It uses
/// double-checked locking on a lock object that the static constructor creates.
/// </summary>
public class Singleton<T> where T : new()
{

    private static T _instance;

    private static object _lock;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                        _instance = new T();
                }
            }
            return _instance;
        }
    }

    static Singleton()
    {
        _lock = new object();
    }
}
