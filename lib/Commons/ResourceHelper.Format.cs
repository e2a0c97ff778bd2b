using IPoint.Commons.Properties;

namespace IPoint.Commons.Utils
{
    public static partial class ResourceHelper
    {
        /// <summary>An error message of Messages by key, formatted with the arguments.</summary>
        public static string GetExceptionMsg(string key, params object[] args) => string.Format(GetExceptionMsg(key), args);
    }
}
