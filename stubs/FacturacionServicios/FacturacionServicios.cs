// Stand-in for the outside invoicing services: none can be reached here, so each refuses and answers nothing.
namespace FacturacionServicios
{
    /// <summary>The tax authority's e-invoicing service.</summary>
    public static class EFacturaAutoridad
    {
        public static bool RechazarCFE(long idFactura, out string mensaje) { mensaje = "El servicio de facturación electrónica no está disponible."; return false; }
    }

    /// <summary>The order management system.</summary>
    public static class OMS
    {
        public static bool AgregarOrden(long idFactura, string numeroOrden, bool delivery, long idSucursalRetiro, out string mensaje) { mensaje = "El OMS no está disponible."; return false; }
    }

    /// <summary>The shopping centre's sales interface.</summary>
    public static class InterfazShopping
    {
        public static bool InformarFactura(long idFactura, bool reenvio, out string mensaje) { mensaje = "La interfaz del shopping no está disponible."; return false; }
    }
}
