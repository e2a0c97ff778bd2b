/*
 * Each property reads, through Get, the Messages text stored under its own name. The second
 * namespace block below adds further members to the same partial class, and they look up their
 * texts the same way.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string Stock_SinMovimientos => Get(nameof(Stock_SinMovimientos));
        public static string Stock_TipoMovimientoRequiereDocumento => Get(nameof(Stock_TipoMovimientoRequiereDocumento));
        public static string Stock_TransferenciaMismaUbicacion => Get(nameof(Stock_TransferenciaMismaUbicacion));
        public static string Stock_PedidoMismaSucursal => Get(nameof(Stock_PedidoMismaSucursal));
        public static string Stock_PedidoSinLineas => Get(nameof(Stock_PedidoSinLineas));
    }
}

namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// These members join the same Messages class, and so they share its one ResourceManager.
        /// </summary>
        public static string EntradaSalida_NoExiste => Get(nameof(EntradaSalida_NoExiste));
        public static string EntradaSalida_SalidaAnteriorEntrada => Get(nameof(EntradaSalida_SalidaAnteriorEntrada));
    }
}
