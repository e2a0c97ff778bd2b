using IPoint.Commons.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Clientes
{
    /// <summary>The loyalty cards of a client or employee: adds and removes cards. ShowPopup is true when any changed.</summary>
    public partial class FidelizacionClientes : CasoUso
    {
        readonly long _idCliente;
        readonly TipoCliente _tipo;
        readonly GridControl _grid = new GridControl { View = new TableView { AllowEditing = false, ShowGroupPanel = false, AutoWidth = true } };
        readonly ComboBox _tarjetas = new ComboBox { DisplayMemberPath = "Nombre", MinWidth = 150, Margin = new Thickness(3) };
        readonly TextBox _numero = new TextBox { MinWidth = 100, Margin = new Thickness(3) };

        public FidelizacionClientes(IIPointApp app, long idCliente, TipoCliente tipo) : base(app)
        {
            _idCliente = idCliente;
            _tipo = tipo;
            _grid.Columns.Add(new GridColumn { FieldName = "Numero", Header = "Número" });
            _grid.Columns.Add(new GridColumn { FieldName = "TarjetaFidelizacion.Nombre", Header = "Tarjeta" });
            _grid.Columns.Add(new GridColumn { FieldName = "Puntos", Header = "Puntos" });
            var barra = new StackPanel { Orientation = Orientation.Horizontal };
            barra.Children.Add(_tarjetas);
            barra.Children.Add(_numero);
            barra.Children.Add(Boton("Agregar", Agregar_Click));
            barra.Children.Add(Boton("Quitar", Quitar_Click));
            barra.Children.Add(Boton("Cerrar", Close_Click));
            var panel = new DockPanel();
            DockPanel.SetDock(barra, Dock.Bottom);
            panel.Children.Add(barra);
            panel.Children.Add(_grid);
            Content = panel;
            _tarjetas.ItemsSource = Facade.GetAllObject<TarjetaFidelizacion>().OrderBy(x => x.Nombre).ToList();
            Cargar();
        }

        static Button Boton(string texto, RoutedEventHandler click)
        {
            var b = new Button { Content = texto, MinWidth = 80, Margin = new Thickness(3) };
            b.Click += click;
            return b;
        }

        void Cargar() => _grid.ItemsSource = Facade.GetFidelizacionesCliente(_idCliente, _tipo);

        private void Agregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    long.TryParse(_numero.Text, out long numero);
                    var f = new FidelizacionCliente { Numero = numero, TarjetaFidelizacion = _tarjetas.SelectedItem as TarjetaFidelizacion };
                    if (_tipo == TipoCliente.Empleado) f.IDEmpleado = _idCliente;
                    else f.ClienteRetail = Facade.GetObjectByID<ClienteRetail>(_idCliente);
                    Facade.SaveFidelizacionCliente(f);
                    CasoResult = true;
                    _numero.Text = "";
                    Cargar();
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void Quitar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (!(_grid.SelectedItem is FidelizacionCliente f)) return;
                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, "¿Quitar la tarjeta " + f.Numero + "?", wait)) return;
                    Facade.DeleteObject(f);
                    CasoResult = true;
                    Cargar();
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
