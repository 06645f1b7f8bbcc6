namespace BrewerUI.Localize
{
    /// <summary>
    /// The English texts of Properties/Resources.resx, looked up by key.
    /// </summary>
    public static class LocalizedTexts
    {
        /// <summary>
        /// A key without a text gives "".
        /// </summary>
        public static string Peek(string key)
        {
            return string.IsNullOrEmpty(key) ? "" : Properties.Resources.ResourceManager.GetString(key) ?? "";
        }
    }
}
