using System;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Clientes
{
    /// <summary>A client's statement: its invoices and receipts with the running balance.</summary>
    public partial class EstadoCuentaCliente : CasoUso
    {
        readonly ComboBox _clientes = new ComboBox { DisplayMemberPath = "Nombre" };
        readonly GridControl _grid = new GridControl { View = new TableView { AllowEditing = false, ShowGroupPanel = false, AutoWidth = true } };

        public EstadoCuentaCliente(IIPointApp app) : base(app)
        {
            foreach (var c in new[] { ("Fecha", "Fecha"), ("Documento", "Documento"), ("Debe", "Debe"), ("Haber", "Haber"), ("Saldo", "Saldo") })
                _grid.Columns.Add(new GridColumn { FieldName = c.Item1, Header = c.Item2 });
            var panel = new DockPanel();
            DockPanel.SetDock(_clientes, Dock.Top);
            panel.Children.Add(_clientes);
            panel.Children.Add(_grid);
            Content = panel;
            _clientes.SelectionChanged += Clientes_SelectionChanged;
        }

        /// <summary>One customer's statement in one currency, as the invoice search opens it.</summary>
        public EstadoCuentaCliente(IIPointApp app, EntityID<Cliente> cliente, long? idMoneda) : base(app)
        {
            foreach (var f in new[] { "Fecha", "Documento", "Debe", "Haber", "Saldo" }) _grid.Columns.Add(new GridColumn { FieldName = f, Header = f });
            Content = _grid;
            Loaded += (s, e) =>
            {
                try { using (var wait = WaitCursor()) _grid.ItemsSource = Facade.GetEstadoCuentaCliente(cliente, idMoneda, _QueryHelper); }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
            };
        }

        /// <summary>Refuses to open when there is no client to show.</summary>
        public override void OnLoading(CancelLoadingEventArgs args)
        {
            var clientes = Facade.GetAllObject<Cliente>().OrderBy(x => x.Nombre).ToList();
            if (clientes.Count == 0)
            {
                args.Cancel = true;
                args.CancelMotive = "No hay clientes con cuenta.";
                return;
            }
            _clientes.ItemsSource = clientes;
        }

        private void Clientes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                    _grid.ItemsSource = _clientes.SelectedItem is Cliente c ? Facade.GetEstadoCuentaCliente(c.GetEntityID(), null, _QueryHelper) : null;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
