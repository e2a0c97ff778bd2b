/*
 * Maintains a grid that maps codes from external systems to internal codes, together with lookup
 * lists of external systems, branches, card codes and bank codes loaded once when the window is
 * built. Rows removed from the grid are kept in a separate list, and the save sends the current
 * collection and the removed rows to the server facade in a single call. Row validation checks the
 * required fields in a fixed order, and for card and bank rows it also checks that the internal
 * code exists in the preloaded code lists. Saving is refused while the grid view reports a
 * validation error.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.XtraEditors.DXErrorProvider;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlTypes;
using System.Linq.Expressions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using IPoint.Server.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.Util;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoCodigosConversionSistemas : CasoUso
    {
        /// <summary>
        /// Collects the rows removed through bRemove so that DoSave can pass them to the server
        /// next to the rows still shown in the grid.
        /// </summary>
        private List<MapeoCodigosSistema> _deleted;

        public MtoCodigosConversionSistemas(IIPointApp app) : base(app) 
        {
            // DoSave casts Facade to ServerFacade to call SaveMapeoCodigosSistemaList, so any
            // other facade stops construction here.
            if (!(this.Facade is IPoint.Server.BL.ServerFacade))
                throw new ErrorDeProgramacionException("Facade deber ser ServerFacade");
            #region Initialize Deteled List, observable collection
            // The lookup and mapping lists are filled before InitializeComponent, so they already
            // hold data when the markup is loaded.
            SistemasExternos = Facade.GetAllObject<SistemaExterno>(_QueryHelper, true).ToList();
            List<MapeoCodigosSistema> toMapin = Facade.GetAllObject<MapeoCodigosSistema>(_QueryHelper, true);
            AllSucursales = Facade.GetAllEmptyObject<Sucursal>(this._QueryHelper, true).OrderBy(x => x.Nombre).ToList();
            toMapin.StartCollectionTrackings();
            Mapeos = new ObservableCollection<MapeoCodigosSistema>(toMapin);
            _deleted = new List<MapeoCodigosSistema>();
            // Only the code strings are kept, and view_ValidateRow checks them with List.Contains,
            // which compares exactly and with case, so "visa" does not match "VISA".
            CodigosTarjetasCredito = Facade.GetAllObject<TarjetaCredito>(_QueryHelper, true).Select(x => x.Codigo).ToList();
            CodigosBancos = Facade.GetAllObject<Banco>(_QueryHelper, true).Select(x => x.Codigo).ToList();
            #endregion Initialize Deteled List, observable collection
            InitializeComponent();
        }

        public ObservableCollection<MapeoCodigosSistema> Mapeos { get; set; }
        public List<SistemaExterno> SistemasExternos { get; set; }
        public List<Sucursal> AllSucursales { get; set; }
        public List<string> CodigosTarjetasCredito { get; set; }
        public List<string> CodigosBancos { get; set; }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Any pending row error blocks the save; its text is shown and false is returned, so
            // the caller knows nothing was stored.
            if (this.grdMain.View.ValidationError == null)
            {
                (Facade as IPoint.Server.BL.ServerFacade).SaveMapeoCodigosSistemaList(Mapeos.ToList(), _deleted);
                // Only the Close call depends on closing; the return on the same line runs in
                // every case after a successful save.
                if (!closing) Close(wait); return true;
            }
            else
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, grdMain.View.ValidationError.ErrorContent.ToString(), wait);
                return false;
            }
        } 
        public override FrameworkElement ContentTitleElement { get { return this.ContentTitle; } }
        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            try { UIHelper.HandleNewItem(this.grdMain); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void bRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The removed row is recorded for deletion only when RemoveFromGrid returns one; a
                // null result adds nothing.
                MapeoCodigosSistema mapeo = RemoveFromGrid(this.grdMain, Mapeos, false);
                if (mapeo != null) _deleted.Add(mapeo);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try { GridControlHelper.SetModified(this.grdMain, e, this); }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void view_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try { }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void ComboBoxEdit_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            try
            {
                MapeoCodigosSistema mapeo = e.EditValue as MapeoCodigosSistema;
                // When the edit value is a mapping object, the combo shows its CodigoIPoint; any
                // other value keeps its default text.
                if (mapeo != null) e.DisplayText = mapeo.CodigoIPoint;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void view_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            try
            {
                // The checks run in order and only the first one that fails sets an error, so a
                // Bancos row with an empty CodigoExterno reports the missing external code and not
                // the bank-existence error.
                MapeoCodigosSistema mapeo = (MapeoCodigosSistema)e.Row;
                if (mapeo == null) return;
                if (mapeo.SistemaExterno == null || mapeo.SistemaExterno.Nombre.IsNullOrWhiteSpace())
                    e.SetError(Properties.Labels.MtoCodigosConversionSistema_ValidateSistemaExterno, ErrorType.Critical);
                else if (mapeo.CodigoExterno.IsNullOrWhiteSpace())
                    e.SetError(Properties.Labels.MtoCodigosConversionSistema_ValidateCodigoExterno, ErrorType.Critical);
                else if (mapeo.CodigoIPoint.IsNullOrWhiteSpace())
                    e.SetError(Properties.Labels.MtoCodigosConversionSistema_ValidateCodigoInterno, ErrorType.Critical);
                else if (mapeo.Entidad.ToString().IsNullOrWhiteSpace())
                    e.SetError(Properties.Labels.MtoCodigosConversionSistema_ValidateEntidad, ErrorType.Critical);
                else if (mapeo.Entidad == MapeCodigosSistemaTipoEntidad.Tarjetas &&
                    !this.CodigosTarjetasCredito.Contains(mapeo.CodigoIPoint))
                    e.SetError(Properties.Labels.MtoCodigosConversionSistema_ValidateExistsCodigoTarjeta, ErrorType.Critical);
                else if (mapeo.Entidad == MapeCodigosSistemaTipoEntidad.Bancos &&
                    !this.CodigosBancos.Contains(mapeo.CodigoIPoint))
                    e.SetError(Properties.Labels.MtoCodigosConversionSistema_ValidateExistsCodigoBanco, ErrorType.Critical);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void view_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            // NoAction stops the grid from reacting to an invalid row on its own; the error is
            // instead reported through ValidationError when DoSave runs.
            try { e.ExceptionMode = ExceptionMode.NoAction; }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
        #region Nueva entidad
        private void view_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            try
            {
                MapeoCodigosSistema mapeo = (MapeoCodigosSistema)((sender as TableView).Grid.GetRow(e.RowHandle));
                if (mapeo != null)
                {
                    // A new row starts with the first loaded external system, or null if none was
                    // loaded, and a null value fails the first validation check.
                    mapeo.SistemaExterno = this.SistemasExternos.FirstOrDefault();
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
        #endregion Nueva entidad
  }
}
