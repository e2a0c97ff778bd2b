/*
 * Labels for editing a branch's fixed cash fund and its branch group, read from resources by name.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_FondoFijoCaja => ResourceManager.GetString(nameof(Property_FondoFijoCaja));
        public static string Entity_GrupoSucursales => ResourceManager.GetString(nameof(Entity_GrupoSucursales));
    }
}
