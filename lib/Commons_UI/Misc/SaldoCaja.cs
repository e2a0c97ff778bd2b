using System;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>Shows the balance of a register in a currency and payment method at a moment.</summary>
    public partial class SaldoCaja : CasoUso
    {
        public SaldoCaja(IIPointApp app, EntityID<Moneda> moneda, EntityID<TipoMedioPago> medioPago, EntityID<Caja> caja, DateTime fecha) : base(app)
        {
            Titulo = "Saldo de Caja";
            Width = 360; Height = 200;
            var c = Facade.GetObjectByID<Caja>(caja.ID, _QueryHelper);
            var m = Facade.GetObjectByID<Moneda>(moneda.ID, _QueryHelper);
            var mp = Facade.GetObjectByID<TipoMedioPago>(medioPago.ID, _QueryHelper);
            var grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            void Fila(string label, object valor)
            {
                int r = grid.RowDefinitions.Count;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var l = new TextBlock { Text = label, Margin = new Thickness(0, 3, 10, 3) };
                var v = new TextBlock { Text = Convert.ToString(valor), Margin = new Thickness(0, 3, 0, 3) };
                Grid.SetRow(l, r); Grid.SetRow(v, r); Grid.SetColumn(v, 1);
                grid.Children.Add(l); grid.Children.Add(v);
            }
            Fila("Caja", c?.NombreCaja);
            Fila("Moneda", m?.Nombre);
            Fila("Medio de Pago", mp?.Nombre);
            Fila("Fecha/Hora", fecha.ToString("dd/MM/yyyy HH:mm"));
            Fila("Saldo", Facade.GetSaldoCaja(moneda, medioPago, caja, fecha, _QueryHelper).ToString("N2"));
            Content = grid;
        }
    }
}
