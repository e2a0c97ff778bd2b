using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>Reassigns a suspended invoice to a branch and point of sale; each choice is open only when its parameter allows it.</summary>
    public partial class SucursalFacturaSuspendidaPopUp : CasoUso
    {
        public SucursalFacturaSuspendidaPopUp(IIPointApp app, long idFactura, bool elegirSucursal, bool elegirPOS, Sucursal sucursal, string cliente, string observaciones, POS pos)
            : base(app)
        {
            Titulo = "Reasignar sucursal";
            var sucursales = Facade.GetAllObject<Sucursal>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            var cmbSucursal = new ComboBox { DisplayMemberPath = "Nombre", ItemsSource = sucursales, IsEnabled = elegirSucursal, SelectedItem = sucursales.FirstOrDefault(x => x.ID == sucursal?.ID) };
            var cmbPos = new ComboBox { DisplayMemberPath = "Nombre", IsEnabled = elegirPOS };
            void LoadPos()
            {
                var s = cmbSucursal.SelectedItem as Sucursal;
                cmbPos.ItemsSource = s?.POSs.ToList();
                cmbPos.SelectedItem = s?.POSs.FirstOrDefault(x => x.ID == pos?.ID);
            }
            cmbSucursal.SelectionChanged += (s, e) => LoadPos();
            LoadPos();
            var ok = new Button { Content = "Aceptar", MinWidth = 80, IsEnabled = elegirSucursal || elegirPOS, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            ok.Click += (s, e) =>
            {
                try
                {
                    using (var wait = WaitCursor())
                    {
                        if (!(cmbSucursal.SelectedItem is Sucursal elegida)) return;
                        var p = cmbPos.SelectedItem as POS;
                        Facade.ReasignarSucursalFacturaSuspendida(new EntityID<Factura>(idFactura), new EntityID<Sucursal>(elegida.ID), p == null ? null : new EntityID<POS>(p.ID));
                        CasoResult = true;
                        Close(wait);
                    }
                }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
            };
            var panel = new StackPanel { Margin = new Thickness(10), MinWidth = 320 };
            panel.Children.Add(new TextBlock { Text = "Cliente: " + cliente });
            panel.Children.Add(new TextBlock { Text = "Observaciones: " + observaciones, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = "Sucursal", Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(cmbSucursal);
            panel.Children.Add(new TextBlock { Text = "POS", Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(cmbPos);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
