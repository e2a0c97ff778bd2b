namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Reads the Messages text keyed by this exact name.
        /// </summary>
        public static string ClossingWindows => Get(nameof(ClossingWindows));
    }
}
