using System;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Clientes
{
    /// <summary>A customer's account statement in one currency: invoices and receipts in date order with the running balance.</summary>
    public partial class EstadoCuentaCliente : CasoUso
    {
        public EstadoCuentaCliente(IIPointApp app, EntityID<Cliente> cliente, long? idMoneda) : base(app)
        {
            Titulo = "Estado de cuenta";
            var grid = new GridControl { View = new TableView { AllowEditing = false, ShowGroupPanel = false, AutoWidth = true } };
            foreach (var f in new[] { "Fecha", "Documento", "Debe", "Haber", "Saldo" }) grid.Columns.Add(new GridColumn { FieldName = f, Header = f });
            Content = grid;
            Loaded += (s, e) =>
            {
                try { using (var wait = WaitCursor()) grid.ItemsSource = Facade.GetEstadoCuentaCliente(cliente, idMoneda, _QueryHelper); }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
            };
        }
    }
}
