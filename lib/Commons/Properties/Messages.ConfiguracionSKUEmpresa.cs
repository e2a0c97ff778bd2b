/*
 * Each property returns the Messages text stored under its own name, looked up again on every
 * access.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string ConfiguracionSKUEmpresa_ChangeContabilizaStockNotZero => Get(nameof(ConfiguracionSKUEmpresa_ChangeContabilizaStockNotZero));
        public static string ConfiguracionSKUEmpresa_SKUConMovimientos => Get(nameof(ConfiguracionSKUEmpresa_SKUConMovimientos));
    }
}
