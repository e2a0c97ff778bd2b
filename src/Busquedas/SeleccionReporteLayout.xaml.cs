/*
 * Lists report layouts found by name, report type and the `_soloDB` flag, and either returns one
 * to the caller or lets the user create, edit and delete them. `Lineas` is the shared row list:
 * searches clear and refill it, `SaveReport` appends newly created layouts, deletions remove from
 * it, and the Predefinido column reads it by row index. In selection mode, the Select button or a
 * double click sets `Selected` and closes the window, and `ShowPopup` reports whether that
 * happened. Otherwise, a double click or Edit opens `EUDesignerRibbon` with `SaveReport` as its
 * save callback. The facade must be a `ServerFacade`.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Util;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using IPoint.Reports;
using System.Windows.Media;


namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Selección de reportes.
    /// </summary>
    public partial class ReporteLayoutSelection : CasoUso
    {
        /// <summary>
        /// Reporte.
        /// </summary>
        public IReporteLayout Selected { get; set; }

        /// <summary>
        /// Nombre.
        /// </summary>
        public string Nombre { get; set; }
        
        /// <summary>
        /// Tipo de Reporte.
        /// </summary>
        public TipoReporte? TipoReporte { get; set; }

        /// <summary>
        /// Lineas.
        /// </summary>
        public ObservableCollection<IReporteLayout> Lineas { get; set; }
        
        /// <summary>
        /// Whether it is for selection.
        /// </summary>
        private readonly bool _seleccion;
        /// <summary>
        /// Passed unchanged as the third filter argument on every search.
        /// </summary>
        private readonly bool _soloDB;

		/// <summary>
		/// Server Facade.
		/// </summary>
		private readonly ServerFacade _facade;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="seleccion"></param>
        /// <param name="soloDB"></param>
        public ReporteLayoutSelection(IIPointApp app, bool seleccion, bool soloDB)
            : base(app)
        {
            // The constructor throws unless the facade is a `ServerFacade`, so the later `_facade`
            // calls can rely on it being non-null.
            _facade = Facade as ServerFacade;
            if (_facade == null)
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            _seleccion = seleccion;
            _soloDB = soloDB;
			// Created before `InitializeComponent` and never replaced afterwards, only cleared and
			// refilled, so the same collection instance lasts for the window's lifetime.
			Lineas = new ObservableCollection<IReporteLayout>();
            // In selection mode, the type filter starts at `Generico`, and the type combo is
            // disabled below, so the user cannot change that filter from the combo.
            if (seleccion)
                TipoReporte = IPoint.Commons.Utils.TipoReporte.Generico;
            InitializeComponent();
            btnSelect.Visibility = (seleccion ? Visibility.Visible : Visibility.Collapsed);
            // The chained assignment gives `!seleccion` to the Edit and Remove visibility and to
            // the combo's enabled state in one statement.
            NullCmbTipoReporte.IsEnabled = bEdit.IsVisible = bRemove.IsVisible = !seleccion;
        }

        /// <summary>
        /// Modification control container.
        /// </summary>
        protected override Visual ModificationControlContainer
        {
            get { return null; }
        }

        /// <summary>
        /// Clie on Select button. Returns the selected Report.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // If no row is focused and this yields null, `Selected` stays null and
                    // `ShowPopup` returns false.
                    Selected = GridData.GetFocusedItem<IReporteLayout>();
                    Close(waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Click on Close button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    Close(waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Click event handler on search button. It searches for report layouts using the filter parameters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Clearing first makes each search replace the previous results rather than
                    // append to them.
                    Lineas.Clear();
                    GridData.HandleSearch(waitCursor,
                        delegate
                        {
                            // Every layout the facade returns for the current `Nombre`,
                            // `TipoReporte` and `_soloDB` values is added to the bound collection,
                            // one at a time.
                            _facade.GetAllReprteLayout(Nombre, TipoReporte, _soloDB).ForEach(x => Lineas.Add(x));
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Show the window. Returns whether an entity was selected.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="waitCursor"></param>
        /// <returns></returns>
        public override bool ShowPopup(Window owner, WaitCursorHelper waitCursor)
        {
            // Reset so that a layout chosen in an earlier showing does not count. The result
            // depends only on whether a select action set `Selected` before `base.ShowPopup`
            // returned.
            Selected = null;
            base.ShowPopup(owner, waitCursor);
            return (Selected != null);
        }

        /// <summary>
        /// Double click event handler for the datagrid. Returns the selected entity in a CasoUso with selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridData_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            try
            {
                // The row is found from the mouse position, so double clicks that do not land on a
                // row give `InvalidRowHandle` and are ignored.
                var handle = GridData.View.GetRowHandleByMouseEventArgs(e);
                if (handle != GridControl.InvalidRowHandle)
                {
                    var row = GridData.GetRow(handle);
                    var reportLayout = row as IReporteLayout;
                    if (reportLayout != null)
                    {
                        using (var waitCursor = WaitCursor())
                        {
                            if(_seleccion)
                            {
                                Selected = reportLayout;
                                Close(waitCursor);
                            }
                            else
                                Edit(reportLayout);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
		}

        private void GridData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                // Only supplies values for `ColPredefinido`, and only when the grid is reading
                // data.
                if (e.Column != ColPredefinido || !e.IsGetData)
                    return;

                // Indexes `Lineas` with the grid's list-source index, so this assumes the grid's
                // source rows follow `Lineas` order.
                var report = Lineas[e.ListSourceRowIndex];
                // A concrete `ReporteLayout` shows blank; any other `IReporteLayout`
                // implementation shows the predefined label.
                e.Value = (report is ReporteLayout)
                              ? ""
                              : Labels.ReporteLayoutSelection_Predefinido;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Save callback handed to the designer. With `create` true, the saved layout is also
        /// appended to `Lineas` so it appears in the grid; edited layouts are already listed and
        /// are not added again. Errors are reported against the container window.
        /// </summary>
        private void SaveReport(ReporteLayout report, bool create)
        {
            try
            {
                using (WaitCursor())
                {
                    _facade.SaveReporteLayout(report);
                    if (create)
                        Lineas.Add(report);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        /// <summary>
        /// When `r` is null, as from `BtnOpenEditor_Click`, the designer opens without a layout.
        /// </summary>
        private void Edit(IReporteLayout r)
        {
            EUDesignerRibbon a;
            using (WaitCursor())
            {
                a = new EUDesignerRibbon(r, SaveReport);
                a.OpenReport();
                a.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            }
            // Shown after the wait-cursor block ends, so the wait cursor is not held while the
            // modal designer is open.
            a.ShowDialog();
        }

        private void bEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Edit(GridData.GetFocusedItem<IReporteLayout>());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Fetched as the concrete type; Remove is enabled only when the focused row is
                    // a `ReporteLayout`.
                    var report = GridData.GetFocusedItem<ReporteLayout>();
                    if (MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, report, waitCursor))
                    {
                        var facade = Facade as ServerFacade;
                        if (facade == null)
                            throw new ErrorDeProgramacionException("No se pueden eliminar Reportes fuera del Manager");

                        facade.DeleteReporteLayout(report);
                        // Removed locally only after the server delete returns; if
                        // `DeleteReporteLayout` throws, the row stays in the grid.
                        Lineas.Remove(report);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                var report = GridData.GetFocusedItem<IReporteLayout>();
                // Edit is enabled for any focused layout, including predefined ones.
                bEdit.IsEnabled = (report != null);
                // Remove is enabled only for `ReporteLayout` rows, the same rows whose Predefinido
                // cell is blank, so predefined layouts cannot be deleted from here.
                bRemove.IsEnabled = (report is ReporteLayout);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnOpenEditor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Edit(null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Window title.
        /// </summary>
        public override FrameworkElement ContentTitleElement
        {
            get
            {
                return ContentTitle;
            }
        }

        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the window's minimum height once, from the expander's first measured height
                // plus 150; for example, an expander 80 high gives `MinHeight` 230. Later loads
                // skip this because `MinHeight` is then nonzero.
                if (MinHeight == 0) MinHeight = ((System.Windows.Controls.Expander)sender).ActualHeight + 150;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
