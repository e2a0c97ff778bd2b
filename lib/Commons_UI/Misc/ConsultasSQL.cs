using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    /// <summary>Runs a stored SQL query: one box per parameter (its default first), the result in a grid.</summary>
    public partial class ConsultasSQL : CasoUso
    {
        readonly ConsultaSQL _Consulta;
        readonly Dictionary<ConsultaSQLParam, TextBox> _Valores = new Dictionary<ConsultaSQLParam, TextBox>();
        readonly DataGrid _Resultado = new DataGrid { IsReadOnly = true, AutoGenerateColumns = true };

        public ConsultasSQL(IIPointApp app, EntityID<ConsultaSQL> consulta, Dictionary<string, object> valores)
            : this(app, app.Facade.GetObjectByID<ConsultaSQL>(consulta.ID, null, true, x => x.Parametros), valores) { }

        public ConsultasSQL(IIPointApp app, ConsultaSQL consulta) : this(app, consulta, null) { }

        ConsultasSQL(IIPointApp app, ConsultaSQL consulta, Dictionary<string, object> valores) : base(app)
        {
            _Consulta = consulta;
            Titulo = consulta.Nombre;
            Width = 900; Height = 600;
            var panel = new DockPanel { Margin = new Thickness(10) };
            var parametros = new WrapPanel();
            foreach (var p in consulta.Parametros.OrderBy(x => x.Orden))
            {
                object v = null;
                var texto = valores != null && valores.TryGetValue(p.Nombre, out v) ? Convert.ToString(v, System.Globalization.CultureInfo.CurrentCulture) : p.ValorDefecto;
                var box = new TextBox { Text = texto, MinWidth = 120, Margin = new Thickness(0, 0, 10, 5) };
                parametros.Children.Add(new TextBlock { Text = p.Nombre, Margin = new Thickness(0, 3, 5, 5) });
                parametros.Children.Add(box);
                _Valores.Add(p, box);
            }
            var ejecutar = new Button { Content = "Ejecutar", Padding = new Thickness(10, 2, 10, 2), Margin = new Thickness(0, 0, 0, 5) };
            ejecutar.Click += Ejecutar_Click;
            parametros.Children.Add(ejecutar);
            DockPanel.SetDock(parametros, Dock.Top);
            panel.Children.Add(parametros);
            panel.Children.Add(_Resultado);
            Content = panel;
        }

        private void Ejecutar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Each box's text read as a value of its parameter's type, as the defaults are.
                    var valores = _Valores.ToDictionary(x => x.Key.Nombre,
                        x => new ConsultaSQLParam { Tipo = x.Key.Tipo, ValorDefecto = x.Value.Text }.ValorDefectoObj);
                    _Resultado.ItemsSource = Facade.ExecuteConsulta(_Consulta, valores).DefaultView;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
