/*
 * Labels for financial promotion fields: amount bounds, refund cap, discount placement, interest
 * absorption shares, installments and tax. Each is read from resources by its exact member name,
 * so renaming a member without renaming its resource entry makes that label come back null.
 */
namespace IPoint.Commons.Properties
{
    public static partial class EntitiesFields
    {
        public static string Property_ImporteDesde => ResourceManager.GetString(nameof(Property_ImporteDesde));
        public static string Property_ImporteHasta => ResourceManager.GetString(nameof(Property_ImporteHasta));
        public static string Property_TopeReintegro => ResourceManager.GetString(nameof(Property_TopeReintegro));
        /// <summary>
        /// The key is the member name exactly as written, Property_PorcentajeAbosrcionPromo, so the
        /// resource entry must carry that same spelling.
        /// </summary>
        public static string Property_PorcentajeAbosrcionPromo => ResourceManager.GetString(nameof(Property_PorcentajeAbosrcionPromo));
        public static string Property_DescuentoEstadoCuenta => ResourceManager.GetString(nameof(Property_DescuentoEstadoCuenta));
        public static string Property_DescuentoEnFactura => ResourceManager.GetString(nameof(Property_DescuentoEnFactura));
        /// <summary>
        /// The company, bank and customer absorption percentages each have a separate label key and
        /// are looked up independently.
        /// </summary>
        public static string Property_PorcentajeInteresAbsorcionEmpresa => ResourceManager.GetString(nameof(Property_PorcentajeInteresAbsorcionEmpresa));
        public static string Property_PorcentajeInteresAbsorcionBanco => ResourceManager.GetString(nameof(Property_PorcentajeInteresAbsorcionBanco));
        public static string Property_PorcentajeInteresAbsorcionCliente => ResourceManager.GetString(nameof(Property_PorcentajeInteresAbsorcionCliente));
        public static string Property_Cuotas => ResourceManager.GetString(nameof(Property_Cuotas));
        public static string Property_Impuesto => ResourceManager.GetString(nameof(Property_Impuesto));
    }
}
