using System.Windows;
using DevExpress.XtraReports.UI;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Interfaces
{
    public static class IIPointAppDocumentos
    {
        /// <summary>Shows a stored document of the kind in a preview from which it can be printed.</summary>
        public static void ViewDocument(this IIPointApp app, Window owner, TipoDoc tipo, long id, WaitCursorHelper wait)
        {
            // None: the kind is not known to the caller (generated commissions): a sales invoice.
            EntityBase doc = tipo == TipoDoc.Factura || tipo == TipoDoc.None ? app.Facade.GetObjectByID<Factura>(id)
                : tipo == TipoDoc.FacturaCompra ? app.Facade.GetObjectByID<FacturaCompra>(id)
                : tipo == TipoDoc.Recibo || tipo == TipoDoc.ReciboVentaSimple || tipo == TipoDoc.ReciboCompraSimple ? (EntityBase)app.Facade.GetObjectByID<Recibo>(id) : null;
            if (doc == null) throw new Exceptions.BusinessException("No se encontró el documento " + tipo + " " + id);
            var report = new XtraReport { Name = tipo + " " + id, DataSource = new[] { doc } };
            report.CreateDocument();
            report.ShowPreviewDialog();
        }
    }
}
