namespace Assets.Plugins.Runtime.Library.Extensions {
    /// <summary>
    /// The string checks of the framework, callable on a null reference.
    /// </summary>
    public static class StringExtensions {
        public static bool IsNullOrEmpty(this string value) {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value) {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
