namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Each property returns the Messages text whose key is exactly its own name, spelling
        /// included. Renaming a property, even to correct its spelling, changes the key it looks up
        /// and makes it return null.
        /// </summary>
        public static string ApplicationUpdate_NoUpdateAvailable => Get(nameof(ApplicationUpdate_NoUpdateAvailable));
        public static string ApplicationUpdateAvailable => Get(nameof(ApplicationUpdateAvailable));
        public static string ApplicationUpdate_Progress => Get(nameof(ApplicationUpdate_Progress));
        public static string ApplicationUpdateError => Get(nameof(ApplicationUpdateError));
        public static string ApplicationUpdateSuccess => Get(nameof(ApplicationUpdateSuccess));
        public static string ClossingApplication => Get(nameof(ClossingApplication));
        public static string ApplicationUpdate_ClosginApplication => Get(nameof(ApplicationUpdate_ClosginApplication));
    }
}
