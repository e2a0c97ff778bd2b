namespace IPoint.Commons.Utils
{
    public static partial class StringUtils
    {
        /// <summary>A numeric mask with up to the given decimals, shown only when present (2 gives "#,##0.##").</summary>
        public static string GetShortDecimalMask(int decimales) => decimales <= 0 ? "#,##0" : "#,##0." + new string('#', decimales);
    }
}
