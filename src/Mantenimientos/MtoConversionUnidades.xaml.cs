/*
 * Backs a grid editor where users maintain conversion factors between pairs of units. The
 * constructor loads every unit (sorted by name) and every existing conversion, wraps the
 * conversions in an observable collection for the grid, and starts an empty list of removed rows.
 * Grid events add rows, remove rows, mark the window modified, and validate each row against the
 * rest of the collection. Saving sends both the current collection and the removed rows to the
 * server facade in one call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Editors;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoConversionUnidades.xaml
    /// </summary>
    public partial class MtoConversionUnidades : CasoUso
    {
        private List<ConversionUnidad> _deleted;

        public ObservableCollection<ConversionUnidad> Conversiones { get; set; }

        public List<Unidad> Unidades { get; set; }

        public MtoConversionUnidades(IIPointApp app)
            : base(app)
        {
            // DoSave later casts Facade to ServerFacade with "as", so this check keeps that cast
            // from producing null.
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade deber ser ServerFacade");

            Unidades = Facade.GetAllObject<Unidad>(_QueryHelper).OrderBy(x => x.Nombre).ToList();

            // Conversions are read with the same query helper as the units, so each row's units
            // can be matched by ID in ValidateRow.
            var list = Facade.GetAllObject<ConversionUnidad>(_QueryHelper);
            list.StartCollectionTrackings();
            Conversiones = new ObservableCollection<ConversionUnidad>(list);

            // Collects rows removed through the grid so the save call can delete them alongside
            // the surviving list.
            _deleted = new List<ConversionUnidad>();
            
            // The properties are plain auto-properties that raise no change notifications, so they
            // are filled before the XAML is built so its bindings read loaded data.
            InitializeComponent();
        }

        #region [Implementacion IController]
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Nothing is sent to the server while the grid view still holds a validation error;
            // the error text is shown instead and false is returned.
            if (grdMain.View.ValidationError == null)
            {
                (Facade as ServerFacade).SaveConversionUnidadList(Conversiones.ToList(), _deleted);
                // When the save is not part of closing, the window is closed here after a
                // successful save.
                if (!closing) Close(wait);
                return true;
            }
            else
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, grdMain.View.ValidationError.ErrorContent.ToString(), wait);
                return false;
            }
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }
        #endregion

        #region [Events]

        private void bNew_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                UIHelper.HandleNewItem(grdMain);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemove_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Only a non-null result is recorded as deleted, so clicking with nothing removed
                // adds nothing to the deletion list.
                var item = RemoveFromGrid(grdMain, Conversiones);
                if (item != null) _deleted.Add(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(grdMain, e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void view_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ComboBoxEdit_CustomDisplayText(object sender, DevExpress.Xpf.Editors.CustomDisplayTextEventArgs e)
        {
            try
            {
                // Values that are not a Unidad keep their default display text.
                var t = e.EditValue as Unidad;
                if (t != null)
                    e.DisplayText = t.Nombre;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void view_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                var item = e.Row as ConversionUnidad;
                if (item == null) return;

                // Checks run in order: a missing unit, then the same unit on both sides, then a
                // pair already used elsewhere.
                if (item.UnidadOrigen == null || item.UnidadDestino == null) 
                    e.SetError(ResourceHelper.GetExceptionMsg("conversionUnidadUnidadNull"));
                else if (item.UnidadOrigen.ID == item.UnidadDestino.ID) //sin importar el orden en el que se hayan seleccionado las unidades, validar que los ID coincidan
                    e.SetError(ResourceHelper.GetExceptionMsg("conversionUnidadOrigenIgualDestino", item.UnidadOrigen.Nombre));
                else
                {
                    // Pairs match in either direction, so A→B and B→A count as the same
                    // conversion.
                    var duplicado = Conversiones
                        .Where(x => (x.UnidadOrigen.ID == item.UnidadOrigen.ID && x.UnidadDestino.ID == item.UnidadDestino.ID)
                                    || (x.UnidadOrigen.ID == item.UnidadDestino.ID && x.UnidadDestino.ID == item.UnidadOrigen.ID))
                        .Select(x => item);
                    // The row being validated is itself in the collection, so a count above one
                    // means another row uses the pair. Example: with rows A→B and B→A, validating
                    // B→A matches both, giving 2, so an error is set.
                    if (duplicado.Count() > 1)
                        e.SetError(ResourceHelper.GetExceptionMsg("conversionUnidadDuplicada", item.UnidadOrigen.Nombre, item.UnidadDestino.Nombre));
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void view_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            try
            {
                // Tells the grid to take no action of its own for an invalid row.
                e.ExceptionMode = ExceptionMode.NoAction;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        private void Unidades_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                TableView tableView = sender as TableView;
                var grid = tableView.Grid;
                ConversionUnidad obj = (ConversionUnidad)grid.GetRow(e.RowHandle);
                if (obj != null)
                {
                    // The new row starts with a factor of 0 and the first unit by name on both
                    // sides. Until one side is changed, it fails the same-unit check in
                    // ValidateRow.
                    obj.Conversion = 0;
                    obj.UnidadDestino = (Unidades).FirstOrDefault();
                    obj.UnidadOrigen = (Unidades).FirstOrDefault();
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

    }
}
