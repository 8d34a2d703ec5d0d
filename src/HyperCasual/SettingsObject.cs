namespace HyperCasual
{
    public class SettingsObject<T> where T : SettingsObject<T>, new()
    {
        private static T instance;

        // Made once, on first use.
        public static T Instance => instance ?? (instance = new T());
    }
}
