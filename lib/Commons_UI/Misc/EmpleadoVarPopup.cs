using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Misc
{
    /// <summary>Asks for an employee who works at a branch for a while: employee, role and dates.</summary>
    public partial class EmpleadoVarPopup : CasoUso
    {
        public SucursalEmpleadosVar EmpleadoVar { get; } = new SucursalEmpleadosVar { FechaDesde = DateTime.Today };

        public EmpleadoVarPopup(IIPointApp app, QueryHelper qh = null) : base(app)
        {
            _QueryHelper = qh;
            DisposeContextOnClosed = qh == null;
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(Empleado));
            var panel = new StackPanel { Margin = new Thickness(8), Width = 320 };
            var empleado = new EntitySelectionEdit();
            empleado.SetBinding(EntitySelectionEdit.EditValueProperty, new Binding("EmpleadoVar.Empleado") { Mode = BindingMode.TwoWay });
            empleado.SerachEntityByCode += (code, wait) =>
            {
                var sel = Facade.GetEmpleadosByFilter(code, _QueryHelper).FirstOrDefault();
                return sel == null ? null : Facade.GetObjectByID<Empleado>(sel.ID, _QueryHelper);
            };
            empleado.SearchButtonClick += wait =>
            {
                var win = SingletonEntitySelectionWindow<Cliente, EmpleadoSelection>.GetSingle(App, wait);
                return win.ShowPopup(ContainerWindow, wait) && win.SelectedItem != null ? Facade.GetObjectByID<Empleado>(win.SelectedItem.ID, _QueryHelper) : null;
            };
            var tipo = new ComboBox { ItemsSource = Facade.GetAllObject<TipoEmpleado>(_QueryHelper).OrderBy(t => t.Nombre).ToList(), DisplayMemberPath = "Nombre" };
            tipo.SetBinding(Selector.SelectedItemProperty, new Binding("EmpleadoVar.TipoEmpleado") { Mode = BindingMode.TwoWay });
            var desde = new DatePicker();
            desde.SetBinding(DatePicker.SelectedDateProperty, new Binding("EmpleadoVar.FechaDesde") { Mode = BindingMode.TwoWay });
            var hasta = new DatePicker();
            hasta.SetBinding(DatePicker.SelectedDateProperty, new Binding("EmpleadoVar.FechaHasta") { Mode = BindingMode.TwoWay });
            foreach (var (label, control) in new (string, FrameworkElement)[] { (nameof(Empleado), empleado), (nameof(TipoEmpleado), tipo), ("Desde", desde), ("Hasta", hasta) })
            {
                panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 4, 0, 2) });
                panel.Children.Add(control);
            }
            var ok = new Button { Content = Labels.Selection_Accept, MinWidth = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) };
            ok.Click += (s, e) =>
            {
                try
                {
                    using (var wait = WaitCursor())
                    {
                        if (EmpleadoVar.Empleado == null)
                            throw new BusinessException(string.Format(Commons.Properties.Messages.Validation_Empty, nameof(Empleado)), ExceptionType.BusinessRulesViolatedException);
                        if (EmpleadoVar.FechaHasta.HasValue && EmpleadoVar.FechaHasta < EmpleadoVar.FechaDesde)
                            throw new BusinessException("La fecha hasta es anterior a la fecha desde.", ExceptionType.BusinessRulesViolatedException);
                        CasoResult = true;
                        Close(wait);
                    }
                }
                catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
            };
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
