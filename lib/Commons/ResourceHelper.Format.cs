using IPoint.Commons.Properties;

namespace IPoint.Commons.Utils
{
    public static partial class ResourceHelper
    {
        /// <summary>An error message of Messages by key, formatted with the arguments.</summary>
        public static string GetExceptionMsg(string key, params object[] args) => string.Format(GetExceptionMsg(key), args);

        /// <summary>The message with the entity type's display name in place of {0}.</summary>
        public static string FormatMessage(string message, System.Type entityType) => string.Format(message, GetEntytyDisplayName(entityType.Name));
    }
}
