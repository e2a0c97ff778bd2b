/*
 * Search screen for entry and exit records, filtered by branch, user and date range.
 * RefreshRegistros fetches the records into ListRegistros and rebuilds ListRegistrosVM, the rows
 * bound to the grid: one row per user, branch and day in the summary view, or one row per record
 * otherwise. MostrarRegistrosFaltantes can then add or remove placeholder rows for days with no
 * record. Grid edits, the completion popup and deletion all find the entity in ListRegistros
 * through a row's IDs and send it to the server facade, so both lists must stay in step.
 */
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Util;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Misc;
using BeldeVik.Properties;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Exceptions;
using System.Windows;
using IPoint.Common.BL;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using DevExpress.Xpf.Bars;
using DevExpress.Data;
using EntradaSalida = IPoint.Entities.EntradaSalida;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for ConsultaEntradaSalida.xaml
    /// </summary>
    public partial class ConsultaEntradaSalida : CasoUso
    {
        /// <summary>
        /// Null when the base facade is not a ServerFacade; the constructor rejects that case, so
        /// later code can use it without checking.
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;

        /// <summary>
        /// Entities from the last query; the source for row rebuilding, gap detection and lookups
        /// by ID.
        /// </summary>
        public List<EntradaSalida> ListRegistros { get; set; }
        /// <summary>
        /// Rows shown in the grid, built from ListRegistros; may also hold placeholder rows for
        /// missing days.
        /// </summary>
        public List<EntradaSalidaModelView> ListRegistrosVM { get; set; }
        public List<Sucursal> SucursalLookup { get; set; }
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public Sucursal Sucursal { get; set; }
        public UsuarioSelectionData Usuario { get; set; }
        /// <summary>
        /// True shows one grouped row per user, branch and day; false shows one row per record.
        /// </summary>
        public bool VistaResumen { get; set; }

        #region Propiedades y Métodos para el Popup window

        public override FrameworkElement ContentTitleElement => ContentTitle;

        protected override System.Windows.Media.Visual ModificationControlContainer => null;

        #endregion

        #region Constructor

        public ConsultaEntradaSalida(IIPointApp app) : base(app)
        {
            if (Facade == null)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            // Lookup, dates and branch are filled before InitializeComponent, so they already hold
            // values when the XAML is loaded.
            this.SucursalLookup = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, i => i.Empresa);
            // Both bounds start at the server's current date, so the first search covers a single
            // day.
            this.FechaDesde = FechaHasta = Facade.GetFechaActual();

            // A session bound to a branch preselects the matching lookup entry; the combo is
            // locked further down.
            if (App.SessionManager.Sucursal != null)
                this.Sucursal = this.SucursalLookup.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault();

            VistaResumen = true;

            InitializeComponent();

            // Needs GridData, which only exists after InitializeComponent.
            SetManinGridForCasosUsoGridView(this.GridData);

            // Prevents users of a branch-bound session from searching other branches.
            if (App.SessionManager.Sucursal != null)
                CmbSucursal.IsEnabled = false;
            
            this.ListRegistrosVM = new List<EntradaSalidaModelView>();
            RaisePropertyChanged(x => this.VistaResumen);
        }

        #endregion
        #region Events

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            RefreshRegistros();
        }



        /// <summary>
        /// Runs a fresh server query each time, including when only the view mode changes, and
        /// rebuilds every row from scratch.
        /// </summary>
        private void RefreshRegistros()
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(GridData, wait, waitCursor => 
                    {
                        // The date bounds go through the DateTimeUtil helpers before the query;
                        // the branch and user filters are passed as their entity IDs.
                        this.ListRegistros = Facade.GetEntradasSalidas(Sucursal.GetEntityID(),
                            Usuario.GetSelectionEntityID(), 
                            DateTimeUtil.GetDateFloorOrMinDate(FechaDesde),
                            DateTimeUtil.GetDateCeilingOrMaxDate(FechaHasta));
                        
                        // On a null result the previous rows stay in the grid unchanged.
                        if (ListRegistros == null)
                            return;

                        // Cleared before refilling so rows from earlier searches and earlier
                        // placeholders do not pile up.
                        ListRegistrosVM.Clear();

                        if (VistaResumen)
                        {
                            // The key is an anonymous type, so two records fall in the same group
                            // only when Usuario and Sucursal are Equal and their FechaHora has the
                            // same date floor.
                            var ListaAgrupada = ListRegistros.GroupBy(x => new { x.Usuario, x.Sucursal, Fecha = x.FechaHora.GetDateFloor() });

                            foreach (var desempeñoUsuario in ListaAgrupada)
                            {
                                var listaDesempeño = desempeñoUsuario.ToList();
                                ListRegistrosVM.Add(new EntradaSalidaModelView(listaDesempeño));
                            }
                        }
                        else
                            ListRegistros.ForEach(x => ListRegistrosVM.Add(new EntradaSalidaModelView(x)));

                        // Runs before the notification below so any placeholder rows are part of
                        // the published list.
                        MostrarRegistrosFaltantes();

                        RaisePropertyChanged(x => x.ListRegistrosVM);

                        GridData.RefreshData();
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the entity selector for Usuario and returns the chosen entity to the user field.
        /// </summary>
        private object BtnEditUsuario_SearchButtonClick(WaitCursorHelper wait)
        {
            return this.SelectEntity<Usuario>(wait);
        }

        /// <summary>
        /// Passes the typed code as the second filter argument and returns the first match, or null
        /// when none is found.
        /// </summary>
        private object BtnEditUsuario_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetUsuariosByFilters(null, code, null, null, false, _QueryHelper).FirstOrDefault();
        }

        /// <summary>
        /// Persists the entity matching the row's first ID after a cell edit, then redraws only
        /// that row; unchanged values are skipped to avoid a needless save.
        /// </summary>
        private void TableView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            try
            {
                if (e.Value == e.OldValue)
                    return;

                using (WaitCursor())
                {
                    EntradaSalidaModelView registro = e.Row as EntradaSalidaModelView;

                    var entrada = ListRegistros.Where(x => x.ID == registro.IDs.First()).First();
                    if (entrada == null)
                        return;

                    Facade.SaveEntradaSalida(entrada);

                    GridData.RefreshRow(e.RowHandle);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reloads after ShowPopup returns so a record created in the popup can appear in the grid.
        /// </summary>
        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = WaitCursor())
                {
                    Misc.EntradaSalida newEntradaSalida = new Misc.EntradaSalida(base.App);

                    newEntradaSalida.ShowPopup(this.ContainerWindow, waitCursor);
                    RefreshRegistros();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Asks for an exit time and comment, validates them against the row's entry time, and
        /// saves the exit for the record matching the row's first ID.
        /// </summary>
        private void CompleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedEntrada = (EntradaSalidaModelView)GridData.GetFocusedRow();
                if (selectedEntrada == null)
                {
                    WindowExtensions.BreakIntoDebugger();
                    return;
                }
                

                // Entry time of the selected row; all three checks below compare against it.
                var fechaEntrada = selectedEntrada.Entrada;

                if (selectedEntrada == null)
                {
                    WindowExtensions.BreakIntoDebugger();
                    return;
                }

                using (WaitCursorHelper waitCursor = WaitCursor())
                {
                    DateTime? fechaSalida = null;
                    string coment = null;
                    var popup = new MessageInputPopup(Labels.EntradaSalida_Popup_Title, null, true, true);
                    popup.AddDateField(Labels.EntradaSalida_Popup_FieldHoraSalida, null, true, "dd/MM/yy HH:mm");
                    popup.AddTextField(Labels.EntradaSalida_Popup_FieldComentarios);

                    // Checks run in order and the first failure shows its message and returns
                    // without saving. Example: entry Monday 08:00, exit Monday 07:30 fails the
                    // first check; exit Tuesday 09:00 is 25 hours later and fails the third.
                    if (popup.ShowWindowDialog(waitCursor) == true)
                    {
                        fechaSalida = popup.GetFieldValue(Labels.EntradaSalida_Popup_FieldHoraSalida) as DateTime?;
                        coment = popup.GetFieldValue(Labels.EntradaSalida_Popup_FieldComentarios).ToStringOrEmpty();

                        if (fechaSalida.Value < fechaEntrada)
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.EntradaSalida_FechaSalidaAnteriorEntrada, waitCursor);
                            return;
                        }
                        else if (fechaEntrada.Date > DateTime.Now.Date)
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.EntradaSalida_FechaEntradaPosteriorHoy, waitCursor);
                            return;
                        }
                        else if (fechaSalida.Value.Subtract(fechaEntrada) > TimeSpan.FromHours(24))
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.EntradaSalida_FechaEntradaSalidaDifDia, waitCursor);
                            return;
                        }

                        // In the summary view a row can stand for several records; only the one
                        // matching its first ID receives the exit.
                        var entrada = ListRegistros.Where(x => x.ID == selectedEntrada.IDs.First()).FirstOrDefault();
                        if (entrada == null)
                            throw new ErrorDeProgramacionException("No se encontro la Entrada con el ID {0}".FormatString(selectedEntrada.IDs.First()));

                        Facade.SaveSalida(entrada.GetEntityID(), fechaSalida.Value, coment);
                        // The row is updated in place with the saved exit instead of re-querying
                        // the server.
                        selectedEntrada.Salida = fechaSalida;

                        RaisePropertyChanged(x => this.ListRegistros);
                        GridData.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        
        /// <summary>
        /// Deletes every record behind the focused row, which in the summary view means the whole
        /// user, branch and day group.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = WaitCursor())
                {
                    EntradaSalidaModelView selectedEntrada = (EntradaSalidaModelView)GridData.GetFocusedRow();

                    if (MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Labels.EntradaSalida_ConfirmEliminarRegistro, waitCursor))
                    {
                        foreach (var ID in selectedEntrada.IDs)
                        {
                            // Each entity is removed from the server and from ListRegistros in
                            // turn, keeping the local list matched to what remains on the server.
                            var entrada = ListRegistros.Where(x => x.ID == ID).First();
                            if (entrada == null)
                                throw new ErrorDeProgramacionException("No se encontro la Entrada con el ID {0}".FormatString(ID));

                            Facade.EliminarEntradaSalida(entrada.GetEntityID());
                            ListRegistros.Remove(entrada);
                        }

                        // The grid row is removed only after all its records are deleted.
                        ListRegistrosVM.Remove(selectedEntrada);
                        RaisePropertyChanged(x => x.ListRegistrosVM);
                        
                        GridData.RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        private void bShowFaltantes_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            MostrarRegistrosFaltantes();
        }
        /// <summary>
        /// Adds or removes placeholder rows for days with no record, depending on the
        /// bShowFaltantes toggle.
        /// </summary>
        private void MostrarRegistrosFaltantes()
        {
            if (ListRegistros != null)
            {
                try
                {

                    // Batches the row changes; EndDataUpdate sits in finally so the grid is always
                    // released, even when an error is handled.
                    GridData.BeginDataUpdate();
                    var MostrarFaltantes = this.bShowFaltantes.IsChecked.GetValueOrDefault(); 
                    if (MostrarFaltantes)
                    {
                        var any = false;
                        var lista = ListRegistros;
                        // ToList builds a sorted copy, so ListRegistros keeps its order; sorting
                        // by user then entry puts each user's records in date order next to each
                        // other.
                        lista = lista.OrderBy(x => x.Usuario.ID).ThenBy(x => x.Entrada).ToList();

                        // With zero or one record the loop body never runs and no placeholders are
                        // added.
                        var anterior = lista.FirstOrDefault();
                        for (int i = 1; i < lista.Count; i++)
                        {
                            var current = lista[i];
                            // Only consecutive records of the same user are compared; a change of
                            // user just moves the reference record forward.
                            if (anterior.Usuario.Equals(current.Usuario))
                            {
                                // Counts whole calendar days between entry dates. Example: entries
                                // on the 1st and the 4th give 3; the loop adds the 3rd, then the
                                // 2nd, and stops at 1.
                                var fechaFaltante = current.Entrada.Date.Subtract(anterior.Entrada.Date).Days;
                                // Gaps longer than 30 days produce no placeholders at all.
                                if (fechaFaltante <= 30)
                                {
                                    while (fechaFaltante > 1)
                                    {
                                        any = true;
                                        fechaFaltante--;
                                        // Placeholder with equal entry and exit at the previous
                                        // record's time of day, plus the user, and no branch.
                                        var registro = new EntradaSalida()
                                        {
                                            Entrada = anterior.Entrada.AddDays(fechaFaltante),
                                            Salida = anterior.Entrada.AddDays(fechaFaltante),
                                            Usuario = anterior.Usuario
                                        };
                                        ListRegistrosVM.Add(new EntradaSalidaModelView(registro));
                                    }
                                }
                            }
                            anterior = current;
                        }

                        RaisePropertyChanged(x => x.ListRegistrosVM);

                        GridData.RefreshData();
                    }
                    else
                    {
                        // Removes every row whose NombreSucursal is empty; the placeholder rows
                        // added above are built with no Sucursal set.
                        ListRegistrosVM.RemoveAll(x => string.IsNullOrEmpty(x.NombreSucursal));
                        RaisePropertyChanged(x => x.ListRegistrosVM);

                        GridData.RefreshData();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this);
                }
                finally
                {
                    GridData.EndDataUpdate();
                }
            }
        }

        /// <summary>
        /// Switches to the summary view and re-queries so rows are rebuilt grouped.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    VistaResumen = true;

                    RaisePropertyChanged(x => this.VistaResumen);

                    RefreshRegistros();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Switches to one row per record and re-queries so rows are rebuilt ungrouped.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    VistaResumen = false;

                    RaisePropertyChanged(x => this.VistaResumen);

                    RefreshRegistros();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Flips the TiempoTrabajado total between Sum and None; any type other than Sum becomes
        /// Sum.
        /// </summary>
        private void customSummaryMenuItem_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            var menuItem = sender as BarCheckItem;
            if (TiempoTrabajadoSummary.SummaryType != SummaryItemType.Sum)
            {
                TiempoTrabajadoSummary.SummaryType = SummaryItemType.Sum;
                return;
            }

            TiempoTrabajadoSummary.SummaryType = SummaryItemType.None;
        }

        /// <summary>
        /// For the total summary menu of the TiempoTrabajado column only, replaces the first menu
        /// entry with a "Suma" check item.
        /// </summary>
        private void TableView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.MenuInfo is GridTotalSummaryMenuInfo)
            {
                if (e.MenuInfo.Column.FieldName == "TiempoTrabajado")
                {
                    // Drops the item at index 0 so the custom item can take its place.
                    e.Customizations.Add(new RemoveBarItemLinkAction() { ItemLinkIndex = 0 });

                    BarCheckItem customSummaryMenuItem = new BarCheckItem()
                    {
                        Content = "Suma",
                        CloseSubMenuOnClick = false,
                        IsChecked = (TiempoTrabajadoSummary.SummaryType == SummaryItemType.Sum),
                    };
                    customSummaryMenuItem.CheckedChanged += customSummaryMenuItem_CheckedChanged;
                    // Places the new item at index 0, the slot freed above.
                    customSummaryMenuItem.SetValue(BarItemLinkActionBase.ItemLinkIndexProperty, 0);
                    e.Customizations.Add(customSummaryMenuItem);
                }
            }
        }
        
    }
}
