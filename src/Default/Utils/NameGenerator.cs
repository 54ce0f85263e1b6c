/*
 * Builds a nickname from one random word of each list and a two-digit number, all drawn from one
 * shared Random.
 */
namespace Default.Utils
{
    /// <summary>
    /// Makes a random player nickname such as "IronFox42".
    /// </summary>
    public static class NameGenerator
    {
        private static readonly string[] first = { "Iron", "Steel", "Red", "Swift", "Silent", "Brave", "Dark", "Wild", "Grim", "Lucky" };
        private static readonly string[] second = { "Fox", "Wolf", "Bear", "Hawk", "Tiger", "Rhino", "Viper", "Eagle", "Badger", "Lynx" };
        private static readonly System.Random random = new System.Random();

        public static string GetName()
        {
            // Next(10, 100) excludes 100, so the suffix is 10 to 99, giving 10 × 10 × 90 = 9000
            // possible names.
            return first[random.Next(first.Length)] + second[random.Next(second.Length)] + random.Next(10, 100);
        }
    }
}
