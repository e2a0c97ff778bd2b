/*
 * Code-behind for a window that lists notifications in a DevExpress grid, filters them, and
 * changes their assignment or open/closed state. The first Loaded event and the refresh and search
 * buttons call RefreshSource. RefreshSource builds a NotificacionesFilterParam from the filter
 * controls, queries the server facade and reconciles the shared Notificaciones collection in
 * place. The assign, unassign, close and reopen handlers only record the pending action in
 * TipoAccionPopup and open a comment popup. Accepting the popup performs that action on the
 * focused row, puts the item returned by the facade in the row's place, and refreshes the grid
 * without querying again.
 */
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BeldeVik.Misc
{
    public partial class AdministradorTareas : CasoUso
    {
        /// <summary>
        /// Set in the constructor from the base Facade; the constructor throws if it is not a
        /// ServerFacade, so later code uses it without a null check.
        /// </summary>
        private ServerFacade _facade;

        /// <summary>
        /// Set by whichever action handler opened the popup and read by BtnAcceptTransPopup_Click
        /// to choose the facade call. Closing or cancelling the popup leaves it unchanged; the next
        /// handler that opens the popup overwrites it.
        /// </summary>
        private TipoAccionNotificacion TipoAccionPopup;

        /// <summary>
        /// User chosen for an assignment; only the AsignarUsuario branch of the accept handler
        /// reads it. It changes only when a user is actually selected, so it otherwise keeps the
        /// last selection.
        /// </summary>
        private long? IDUsuarioAsignado;

        /// <summary>
        /// One instance is kept for the window's lifetime. RefreshSource adds and removes items
        /// instead of replacing the collection, and the accept handler overwrites single items by
        /// index.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<NotificacionSelectionData> Notificaciones { get; set; }
        /// <summary>
        /// Loaded once in the constructor with a null filter and never refreshed afterwards.
        /// </summary>
        public List<Area> Areas { get; set; }

        private bool _ShowRowDetail = false;

        /// <summary>
        /// Setting this property always raises a change notification, even for the same value;
        /// RefreshSource relies on that to re-push the value after a grid refresh.
        /// </summary>
        public bool ShowRowDetail
        {
            get { return _ShowRowDetail; }
            set
            {
                _ShowRowDetail = value;
                this.RaisePropertyChanged(this, x => x.ShowRowDetail);
            }
        }
        public AdministradorTareas(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;

            // The cast must succeed before anything else runs, because the search and action
            // methods exist only on ServerFacade.
            this._facade = this.Facade as ServerFacade;
            if (this._facade == null)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            // Notificaciones and Areas are assigned before InitializeComponent, so both already
            // exist when the XAML-declared components are created.
            Notificaciones = new System.Collections.ObjectModel.ObservableCollection<NotificacionSelectionData>();
            Areas = Facade.GetAllObject<Area>(null);

            this.InitializeComponent();
            
            // Both branch filter trees share the same list of empty Sucursal objects, loaded
            // together with their Empresa.
            this.Filter_SucursalOrigenTree.ItemsSource = this.Filter_SucursalDestinoTree.ItemsSource = this.Facade.GetAllEmptyObject<Sucursal>(this._QueryHelper, true, x => x.Empresa);
        }

        /// <summary>
        /// Hides the company column when the session is fixed to a company, and the destination
        /// branch column when it is fixed to a branch.
        /// </summary>
        private void GridData_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.SessionManager.Empresa != null)
                colEmpresa.Visible = false;
            if (App.SessionManager.Sucursal != null)
                colSucDestino.Visible = false;
        }
        /// <summary>
        /// Guards against repeated Loaded events, which WPF can raise more than once. Only the
        /// first one queries the server and applies the initial descending sort by date.
        /// </summary>
        private bool _FirstLoaded = false;
        private void CasoUso_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this._FirstLoaded)
                    using (var wait = this.WaitCursor())
                    {
                        this._FirstLoaded = true;
                        this.RefreshSource(wait);
                        GridData.SortBy(colFecha, ColumnSortOrder.Descending);
                    }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        /// <summary>
        /// Negative row handles are not data rows, so the detail area is cleared for them instead
        /// of showing non-row data.
        /// </summary>
        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                var rowData = GridData.View.FocusedRowData;
                if (rowData.RowHandle.Value >= 0)
                    DetailContentControl.Content = rowData;
                else
                    DetailContentControl.Content = null;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        #region Menu

        /// <summary>
        /// Only cell menus are handled. The right-clicked row is focused first because every action
        /// handler works on the focused row. Items are enabled by position: the first and third
        /// only for rows that are not Cerrada, the second also requires an assigned user, and the
        /// fourth only for Cerrada rows.
        /// </summary>
        private void TableView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            try
            {
                if (!(e.MenuInfo is GridCellMenuInfo))
                    return;

                var row = (e.MenuInfo as GridCellMenuInfo).Row;
                if (row == null)
                    return;
                int rowHandle = row.RowHandle.Value;
                GridData.View.FocusedRowHandle = rowHandle;

                var nsd = (NotificacionSelectionData)GridData.GetRow(rowHandle);
                if (nsd != null)
                {
                    e.Items[0].IsEnabled = nsd.EstadoNotificacion != EstadoNotificacion.Cerrada;
                    e.Items[1].IsEnabled = nsd.EstadoNotificacion != EstadoNotificacion.Cerrada && nsd.UsuarioAsignado != null;
                    e.Items[2].IsEnabled = nsd.EstadoNotificacion != EstadoNotificacion.Cerrada;
                    e.Items[3].IsEnabled = nsd.EstadoNotificacion == EstadoNotificacion.Cerrada;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        /// <summary>
        /// The context-menu items forward to the same handlers as the buttons, passing null event
        /// args, which those handlers never read.
        /// </summary>
        private void cAsignar_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                this.AsignarNotificacion_Click(sender, null);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void cDesasignar_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                this.DesasignarNotificacion_Click(sender, null);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void cCerrar_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                this.CerrarNotificacion_Click(sender, null);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void cAbrir_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                this.ReabrirNotificacion_Click(sender, null);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        #endregion

        /// <summary>
        /// Runs a full refresh that re-queries the server with the current filters;
        /// SearchButton_Click does exactly the same.
        /// </summary>
        private void bRefresh_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                    RefreshSource(wait);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                    RefreshSource(wait);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
        /// <summary>
        /// The user is chosen before the popup opens. If the selection returns null, nothing opens
        /// and TipoAccionPopup keeps its previous value. Otherwise the comment is cleared and the
        /// user panel is shown so the choice can be seen or changed.
        /// </summary>
        private void AsignarNotificacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GridData.GetFocusedRow() == null)
                    return;

                using (var wait = this.WaitCursor())
                {
                    var entityData = this.SelectEntity<Usuario>(wait);

                    if (entityData != null)
                    {
                        this.IDUsuarioAsignado = entityData.ID;
                        this.LblUsuarioAsignado.Text = (entityData as UsuarioSelectionData).NombreUsuario;
                        this.TxtComentarioAccion.Text = "";
                        this.TipoAccionPopup = TipoAccionNotificacion.AsignarUsuario;
                        this.PnlUsuario.Visibility = Visibility.Visible;
                        this.ComentarioPopup.IsOpen = true;
                        this.TxtComentarioAccion.Focus();
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
        /// <summary>
        /// Unassigning needs no user, so the user panel is collapsed. Close and reopen below follow
        /// the same pattern and differ only in the action they record.
        /// </summary>
        private void DesasignarNotificacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GridData.GetFocusedRow() == null)
                    return;

                this.TxtComentarioAccion.Text = "";
                this.TipoAccionPopup = TipoAccionNotificacion.DesasignarNotificacion;
                this.PnlUsuario.Visibility = Visibility.Collapsed;
                this.ComentarioPopup.IsOpen = true;
                this.TxtComentarioAccion.Focus();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
        private void CerrarNotificacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GridData.GetFocusedRow() == null)
                    return;
                this.TxtComentarioAccion.Text = "";
                this.TipoAccionPopup = TipoAccionNotificacion.CerrarNotificacion;
                this.PnlUsuario.Visibility = Visibility.Collapsed;
                this.ComentarioPopup.IsOpen = true;
                this.TxtComentarioAccion.Focus();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
        private void ReabrirNotificacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(GridData.GetFocusedRow() == null)
                    return;
                this.TxtComentarioAccion.Text = "";
                this.TipoAccionPopup = TipoAccionNotificacion.ReabrirNotificacion;
                this.PnlUsuario.Visibility = Visibility.Collapsed;
                this.ComentarioPopup.IsOpen = true;
                this.TxtComentarioAccion.Focus();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        #region ComentarioPopup

        /// <summary>
        /// The popup is closed before any work, so it stays closed even if the facade call throws.
        /// Each branch finds the old item's index, calls the facade with the popup comment, and
        /// writes the returned item at that index so the row keeps its position. It then refreshes
        /// only the grid view, because a full query is not needed.
        /// </summary>
        private void BtnAcceptTransPopup_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    this.ComentarioPopup.IsOpen = false;

                    var nData = GridData.GetFocusedRow() as NotificacionSelectionData;
                    if (nData == null)
                        return;

                    switch (this.TipoAccionPopup)
                    {
                        case TipoAccionNotificacion.AsignarUsuario:
                            // For example, if the focused item is at position 3 of Notificaciones,
                            // the item returned by the facade replaces position 3 and the other
                            // items are left untouched.
                            var index = Notificaciones.IndexOf(nData);
                            var newItem = this._facade.NotificationUsuarioAsignadoChanged(nData.ID, this.IDUsuarioAsignado, this.TxtComentarioAccion.Text);
                            Notificaciones[index] = newItem;
                            this.RefreshSource(wait, false);
                            break;
                        case TipoAccionNotificacion.DesasignarNotificacion:
                            var index1 = Notificaciones.IndexOf(nData);
                            // Unassigning reuses the assignment call and passes null as the user
                            // ID.
                            var newItem1 = this._facade.NotificationUsuarioAsignadoChanged(nData.ID, null, this.TxtComentarioAccion.Text);
                            Notificaciones[index1] = newItem1;
                            this.RefreshSource(wait, false);
                            break;
                        case TipoAccionNotificacion.CerrarNotificacion:
                            var index2 = Notificaciones.IndexOf(nData);
                            var newItem2 = this._facade.CerrarNotificacion(nData.ID, this.TxtComentarioAccion.Text);
                            Notificaciones[index2] = newItem2;
                            this.RefreshSource(wait, false);
                            break;
                        case TipoAccionNotificacion.ReabrirNotificacion:
                            var index3 = Notificaciones.IndexOf(nData);
                            var newItem3 = this._facade.ReabrirNotificacion(nData.ID, this.TxtComentarioAccion.Text);
                            Notificaciones[index3] = newItem3;
                            this.RefreshSource(wait, false);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        /// <summary>
        /// Cancelling only hides the popup; the recorded action and the chosen user stay as they
        /// were.
        /// </summary>
        private void BtnCancelTransPopup_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.ComentarioPopup.IsOpen = false;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        /// <summary>
        /// The label is cleared before the selection dialog opens and filled again only when a user
        /// is picked, while IDUsuarioAsignado is updated only in that same case.
        /// </summary>
        private void BtnSeleccionarUsr_Click(object sender, MouseButtonEventArgs ea)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    this.LblUsuarioAsignado.Text = "";
                    var entityData = this.SelectEntity<Usuario>(wait);
                    if (entityData != null)
                    {
                        this.IDUsuarioAsignado = entityData.ID;
                        this.LblUsuarioAsignado.Text = (entityData as UsuarioSelectionData).NombreUsuario;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        /// <summary>
        /// Forces keyboard focus into the comment box when it is clicked inside the popup.
        /// </summary>
        private void TxtComentarioAccion_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TxtComentarioAccion.Focus();
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
        private void bShowDetails_CheckedChanged(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // IsChecked is nullable; .Value assumes the bar check item always reports true or
                // false.
                this.ShowRowDetail = (e.Item as DevExpress.Xpf.Bars.BarCheckItem).IsChecked.Value;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        #endregion

        #region LinebreakRegion
        /// <summary>
        /// With refreshDataSource true, the server is queried through
        /// GridControlHelper.HandleSearch and the results are merged into Notificaciones. With
        /// false, the query is skipped and only the grid view and ShowRowDetail are refreshed, as
        /// the accept handler needs after replacing one item.
        /// </summary>
        private void RefreshSource(WaitCursorHelper wait, bool refreshDataSource = true)
        {
            if (refreshDataSource)
                GridControlHelper.HandleSearch(GridData, wait, waitCursor =>
                {
                    //Recupero desde base de datos
                    long? idSucursalOrigen = (this.Filter_SucursalOrigenTree.SelectedItem == null) ? null : (long?)(this.Filter_SucursalOrigenTree.SelectedItem as Sucursal).IDSucursal;
                    // Filter controls that are unset produce null fields in the parameter object;
                    // the title filter always passes the text box's current Text.
                    long? idSucursalDestino = (this.Filter_SucursalDestinoTree.SelectedItem == null) ? null : (long?)(this.Filter_SucursalDestinoTree.SelectedItem as Sucursal).IDSucursal;
                    var filterParam = new NotificacionesFilterParam
                    {
                        IDUsuarioAsignado = this.Filter_UsuarioAsignado.Entity == null ? null : (long?)(this.Filter_UsuarioAsignado.Entity as Usuario).IDUsuario,
                        IDUsuarioCreacion = this.Filter_UsuarioCreacion.Entity == null ? null : (long?)(this.Filter_UsuarioCreacion.Entity as Usuario).IDUsuario,
                        IDArea = this.Filter_Area.SelectedItem == null ? null : (long?)(this.Filter_Area.SelectedItem as Area).IDArea,
                        Tipo = this.Filter_Tipo.Selected as TipoNotificacion?,
                        Estado = this.Filter_Estado.Selected as EstadoNotificacion?,
                        FechaCreacionDesde = this.Filter_FechaCreacionDesde.EditValue as DateTime?,
                        FechaCreacionHasta = this.Filter_FechaCreacionHasta.EditValue as DateTime?,
                        IDSucursalOrigen = idSucursalOrigen,
                        IDSucursalDestino = idSucursalDestino,
                        TituloMensaje = this.Filter_TituloMensaje.Text
                    };

                    // The search result is a separate list; Notificaciones is changed only through
                    // the two lines below.
                    var newNotifs = this._facade.SearchNotificaciones(filterParam);

                    // Reconciles by set difference using NotificacionSelectionData's equality.
                    // Results not already present are appended, then current items missing from
                    // the results are removed. ToList materializes each difference before the
                    // collection is changed. Example: current {A,B,C} and results {B,C,D} add D,
                    // then remove A, leaving {B,C,D}. Existing items keep their relative order,
                    // and duplicates in the results are added once.
                    newNotifs.Except(Notificaciones).ToList().ForEach(x => { Notificaciones.Add(x); });
                    Notificaciones.Except(newNotifs).ToList().ForEach(x => { Notificaciones.Remove(x); });

                });

            // The value is saved before RefreshData and assigned back afterwards, so its setter
            // raises the change notification again and listeners receive the saved value after the
            // grid refresh.
            var prevState = this.ShowRowDetail;
            GridData.RefreshData();
            //Hack, restablece valor de la propiedad RowDetail
            this.ShowRowDetail = prevState;
        }

        #endregion

        #region EntitySearch

        private object SearchUsuario_Click(WaitCursorHelper wait)
        {
            // Returns the full Usuario loaded by ID when a user is picked, and null when the
            // selection returns nothing.
            EntitySelectionData entityData = this.SelectEntity<Usuario>(wait);
            if (entityData != null)
                return this.Facade.GetObjectByID<Usuario>(entityData.ID);
            else
                return null;
        }
        /// <summary>   
        /// Busca un usuario por su codigo
        /// </summary>

        private object SearchUsuarioByCode(string code, WaitCursorHelper wait)
        {
            // The code goes in the second filter argument and only the first match is used. No
            // match returns null; otherwise the full Usuario is loaded by its ID.
            UsuarioSelectionData entityData = Facade.GetUsuariosByFilters(null, code, null, null, false).FirstOrDefault();
            if (entityData == null) return null;
            return this.Facade.GetObjectByID<Usuario>(entityData.ID);
        }

        #endregion

        /// <summary>
        /// Supplies the ContentTitle element from the XAML to the base window as its title element.
        /// </summary>
        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }
    }
}
