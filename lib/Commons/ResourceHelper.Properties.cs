using IPoint.Commons.Properties;

namespace IPoint.Commons.Utils
{
    public static partial class ResourceHelper
    {
        /// <summary>The display name of a property (a path like "Categoria.Nombre" included), from EntitiesFields "Property_&lt;name&gt;".</summary>
        public static string GetPropertyDisplayName(string entityName, string property)
            => EntitiesFields.ResourceManager.GetString(entityName + "_" + property.Replace(".", "_"))
               ?? EntitiesFields.ResourceManager.GetString("Property_" + property.Replace(".", "_")) ?? property;
    }
}
