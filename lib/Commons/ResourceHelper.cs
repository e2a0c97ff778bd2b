using IPoint.Commons.Properties;

namespace IPoint.Commons.Utils
{
    public static partial class ResourceHelper
    {
        /// <summary>The display name of an entity class, from EntitiesFields "Entity_&lt;name&gt;".</summary>
        public static string GetEntytyDisplayName(string entityName)
            => EntitiesFields.ResourceManager.GetString("Entity_" + entityName) ?? entityName;

        /// <summary>An error message of Messages by key; the key itself when missing.</summary>
        public static string GetExceptionMsg(string key) => Messages.ResourceManager.GetString(key) ?? key;
    }
}
