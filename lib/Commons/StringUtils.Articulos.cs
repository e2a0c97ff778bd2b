namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>The text without surrounding blanks; "" for null.</summary>
        public static string TrimOrEmpty(this string s) => (s ?? "").Trim();
    }
}
