using System.Collections.Generic;
using System.Windows;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    // Screens the framework asks for but only the program has (or refuses, where it is not the sales program).
    public abstract partial class CommonApp
    {
        public abstract void OpenAuditoriaHold(Window caller, bool editable, WaitCursorHelper wait);
        public abstract void OpenConfiguracionSKUEmpresa(Window caller, EntityID<ProductoEmpresa> producto, WaitCursorHelper wait);
        public abstract void OpenConsultaFacturas(Window caller, EntityID<ArqueoCaja> aperturaID, WaitCursorHelper wait);
        public abstract void OpenConsultaFacturas(Window caller, Cliente cliente, WaitCursorHelper wait);
        public abstract void OpenConsultaMovimientosCaja(Window caller, EntityID<ArqueoCaja> aperturaID, WaitCursorHelper wait);
        public abstract void OpenAddProductWizard(Window caller, WaitCursorHelper wait);
        public abstract void LoadFacturaCompraOrdenParcial(Window caller, WaitCursorHelper wait, List<OrdenEntregaParcialSelectionData> ordenData);
        public abstract void OpenPrestamo(Window caller, EntityID<Cliente> cliente, ModoPrestamo modo, WaitCursorHelper wait);
        public abstract void EditarReciboVenta(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait);
        public abstract void EditarReciboCompra(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait);
        public abstract void OpenFacturacioneCommerceDashboard(Window caller, WaitCursorHelper wait, EntityID<TipoDocumento> idtipoDoc, EntityID<Moneda> idmoneda, string ecommerceOrderNumber);
        public abstract void PagarFactura(FacturaCompraSelectionData facturaCompraSelectioData, Window ContainerWindow);
        public abstract void FacturarACliente(long iDCliente, WaitCursorHelper wait);
        public abstract void FacturarSuspendida(FacturaSelectionData factura, WaitCursorHelper wait);
    }
}
