using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI
{
    /// <summary>Runs a stored SQL query, asking the values of its parameters, and shows its rows.</summary>
    public partial class ConsultasSQL : CasoUso
    {
        readonly ConsultaSQL _consulta;
        readonly Dictionary<string, object> _valores;
        readonly GridControl _grid = new GridControl { AutoGenerateColumns = AutoGenerateColumnsMode.RemoveOld, View = new TableView { AllowEditing = false } };

        public ConsultasSQL(IIPointApp app, EntityID<ConsultaSQL> consulta, Dictionary<string, object> valores)
            : this(app, app.Facade.GetObjectByID<ConsultaSQL>(consulta.ID), valores) { }

        public ConsultasSQL(IIPointApp app, ConsultaSQL consulta) : this(app, consulta, null) { }

        ConsultasSQL(IIPointApp app, ConsultaSQL consulta, Dictionary<string, object> valores) : base(app)
        {
            _consulta = consulta;
            _valores = valores;
            IsModificationControlEnabled = false;
            Titulo = consulta.Nombre;
            var ejecutar = new Button { Content = "Ejecutar", Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left };
            ejecutar.Click += (s, e) => Ejecutar(null);
            var panel = new DockPanel();
            DockPanel.SetDock(ejecutar, Dock.Top);
            panel.Children.Add(ejecutar);
            panel.Children.Add(_grid);
            Content = panel;
            Loaded += (s, e) => Ejecutar(_valores);
        }

        // Runs the query with the values given or, when it has parameters, those the user types.
        void Ejecutar(Dictionary<string, object> valores)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var pars = _consulta.Parametros.OrderBy(x => x.Orden).ToList();
                    if (valores == null && pars.Any())
                    {
                        var input = new MessageInputPopup(_consulta.Nombre);
                        pars.ForEach(p => input.AddTextField(p.Nombre, null, !p.IsNulleable, value: p.ValorDefecto));
                        if (input.ShowWindowDialog(wait) != true) return;
                        valores = pars.ToDictionary(p => p.Nombre.TrimStart('@'), p => input.GetFieldValue(p.Nombre));
                    }
                    _grid.ItemsSource = Facade.ExecuteConsulta(_consulta, valores).DefaultView;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
