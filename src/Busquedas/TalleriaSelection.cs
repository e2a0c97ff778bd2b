/*
 * Search window for TalleriaProducto entities, filtered by the name typed in one text box and
 * shown as read-only rows with name and sizes. Controls_Loaded captures that box by its Tag, so it
 * must have loaded before GetFilteredItems reads its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Entities;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using DevExpress.Xpf.Editors;
using System.Windows;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for TalleriaSelection.xaml
    /// </summary>
    public partial class TalleriaSelection : SingletonEntitySelectionWindow<TalleriaProducto, TalleriaSelection>
    {
        private TextEdit TxtNombre;

        protected TalleriaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // AllowEdit is set here before InitializeComponent runs.
            this.AllowEdit = false;
            this.InitializeComponent();
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // The second filter argument is passed as null; only the name comes from this window.
            return Facade.GetTalleriasByFilters(this.TxtNombre.Text, null)
                                         .Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            TalleriaProducto talleria = entity as TalleriaProducto;

            return new TalleriaSelectionData()
            {
                Nombre = talleria.Nombre,
                Talles = talleria.Talles
            };
        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tags other than TxtNombre are ignored; a sender with no Tag throws on ToString
                // and is passed to ExceptionHandler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "TxtNombre":
                        this.TxtNombre = sender as TextEdit;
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
