/*
 * Currency search window: GetFilteredItems passes the code and name typed into two text boxes to
 * GetMonedasByFilters and shows the results as read-only rows. InitializeComponent does not assign
 * these fields; Controls_Loaded captures each box by its Tag as it loads, so both must have loaded
 * before a search runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Entities;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Properties;
using IPoint.Common.BL;
using DevExpress.Xpf.Editors;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for MonedaSelection.xaml
    /// </summary>
    public partial class MonedaSelection : SingletonEntitySelectionWindow<Moneda, MonedaSelection>
    {
        //Referencias a los controles definidos en el Xaml
        private TextEdit TxtNombre;
        private TextEdit TxtCodigo;

        protected MonedaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            this.InitializeComponent();
            this.AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Code goes as the first argument and name as the second.
            return Facade.GetMonedasByFilters(this.TxtCodigo.Text, this.TxtNombre.Text)
                                         .Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            Moneda moneda = entity as Moneda;

            // Rows carry only code, name and symbol; no ID is set on them.
            return new MonedaSelectionData()
            {
                Codigo = moneda.Codigo,
                Nombre = moneda.Nombre,
                Simbolo = moneda.Simbolo
            };
        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only elements tagged TxtNombre or TxtCodigo are kept; a sender with no Tag
                // throws on ToString and is passed to ExceptionHandler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "TxtNombre":
                        this.TxtNombre = sender as TextEdit;
                        break;
                    case "TxtCodigo":
                        this.TxtCodigo = sender as TextEdit;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }
}
