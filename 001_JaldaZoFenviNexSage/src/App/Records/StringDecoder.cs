namespace App.Records
{
    /// <summary>
    /// Hidden strings of the code are kept by id; no text is decoded here: each id answers with itself.
    /// </summary>
    internal static class StringDecoder
    {
        public static string GetString(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
