/*
 * A discount-control screen that runs two independent searches, one by document and one by
 * article, and lets the user mark documents as audited. Properties ending in D feed the document
 * search and those ending in A feed the article search; the XAML binds to both sets. The
 * constructor seeds both sets from the session branch and the first day of the current month. The
 * search handlers pass these filters to the server facade and put the rows into their grids. The
 * audit handlers save through the facade and then patch the focused row in place. The converter at
 * the end decides from a row's audit state whether a bound element is visible.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using DevExpress.Xpf.Core;
using IPoint.Server.BL;
using IPoint.Common.BL;
using IPoint.Entities;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;
using DevExpress.Xpf.Grid;

namespace BeldeVik.Misc
{
    public partial class ControlDescuentos : CasoUso
    {        
        /// <summary>
        /// Built with a lambda that casts the articles grid's ItemsSource to
        /// List&lt;ControlDescuentosPorArticulos&gt; to find a row's SKUEmpresa, so ItemsSource
        /// must be that list type whenever the helper reads by index.
        /// </summary>
        private SKUEmpresaSelectionDataHelper _skuHelper;
        public override FrameworkElement ContentTitleElement => this.ContentTitle;

        /// <summary>
        /// Hides the base Facade with an as-cast, so it yields null when the base facade is not a
        /// ServerFacade.
        /// </summary>
        public new ServerFacade Facade => base.Facade as ServerFacade;

        public List<Sucursal> Sucursales { get; set; }
        public Sucursal SucursalD { get; set; }
        public DateTime? FechaDesdeD { get; set; }
        public DateTime? FechaHastaD { get; set; }
        /// <summary>
        /// Cleared by the discount-type checkbox handlers below, and when set it forces the
        /// document filter to user discounts only.
        /// </summary>
        public bool SoloPendientesAuditar { get; set; }
        public bool ShowDescuentoUsuarioD { get; set; }
        public bool ShowDescuentoPromosD { get; set; }
        public bool ShowDescuentoTarjetasD { get; set; }

        public Sucursal SucursalA { get; set; }
        public DateTime? FechaDesdeA { get; set; }
        public DateTime? FechaHastaA { get; set; }
        public bool ShowDescuentoUsuarioA { get; set; }
        public bool ShowDescuentoPromosA { get; set; }

        public ControlDescuentos(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;
            var sucursalSes = SessionManager.GetInstance().Sucursal;

            // Loads every branch; when the session has a branch, the list is cut down to that
            // single entry.
            Sucursales = (Facade as CommonFacade).GetAllEmptyObject<Sucursal>(_QueryHelper, true);
            if (sucursalSes != null) Sucursales.RemoveAll(x => x.ID != sucursalSes.ID);

            // Set before InitializeComponent so the bindings read the initial values; the end
            // dates stay null.
            this.SucursalD = this.SucursalA = sucursalSes;
            // Any day of the month maps to day 1 of the same month, for both searches.
            this.FechaDesdeD = this.FechaDesdeA = DateTimeUtil.GetFirstDayOfMonth(DateTime.Today);
            this.InitializeComponent();

            // Runs after InitializeComponent because the combo boxes exist only then; locking them
            // keeps users on the session branch.
            if (sucursalSes != null)
                this.cmbSucursalA.IsReadOnly = this.cmbSucursalD.IsReadOnly = true;
            this._skuHelper = new SKUEmpresaSelectionDataHelper(this.GridDataArts, idx => (((List<ControlDescuentosPorArticulos>)this.GridDataArts.ItemsSource)[idx]).SKUEmpresa);
            SetManinGridForCasosUsoGridView(this.GridDataDocs);
        }        


        private void SearchDocsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // When Rb_D_Spf is not selected, all three discount kinds are passed as true
                    // whatever the checkboxes show; the checkboxes apply only when it is selected.
                    var rows = this.Facade.GetDocumentosForControlDescuentos(IDsHelper.GetEntityID(SucursalD),
                        FechaDesdeD, FechaHastaD, SoloPendientesAuditar, Rb_D_Spf.IsSelected ? ShowDescuentoUsuarioD : true, Rb_D_Spf.IsSelected ? ShowDescuentoPromosD : true, Rb_D_Spf.IsSelected ? ShowDescuentoTarjetasD : true, _QueryHelper);
                    this.GridDataDocs.ItemsSource = rows;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnAuditarDoc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing when no document row is focused.
                if (!(this.GridDataDocs.GetFocusedRow() is ControlDescuentosPorDocumento doc))
                    return;

                // The server update comes first; if it throws, the row is left unchanged and the
                // handler reports the error.
                this.Facade.AuditarControlDescuento(new EntityID<Documento>(doc.IDDocumento), true);

                // Stamps the current user on the row so the grid and the converter reflect the
                // audit without a new search; RefreshRow redraws the focused row.
                doc.UsuarioAudiatado = App.SessionManager.Usuario.NombreUsuario;
                doc.IDUsuarioAuditado = App.SessionManager.Usuario.ID;
                this.GridDataDocs.RefreshRow(this.GridDataDocs.View.FocusedRowHandle);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnDesAuditarDoc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(this.GridDataDocs.GetFocusedRow() is ControlDescuentosPorDocumento doc))
                    return;

                this.Facade.AuditarControlDescuento(new EntityID<Documento>(doc.IDDocumento), false);

                // Clearing both fields makes the row count as unaudited again, so the converter
                // shows its element once more.
                doc.UsuarioAudiatado = null;
                doc.IDUsuarioAuditado = null;
                this.GridDataDocs.RefreshRow(this.GridDataDocs.View.FocusedRowHandle);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SearchArtsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // When Rb_A_Spf is not selected, both discount flags are passed as false,
                    // unlike the document search, which passes true in that case.
                    var rows = this.Facade.GetArticulosForControlArticulos(IDsHelper.GetEntityID(SucursalA),
                        FechaDesdeA, FechaHastaA, Rb_A_Spf.IsSelected ? ShowDescuentoUsuarioA : false, Rb_A_Spf.IsSelected ? ShowDescuentoPromosA : false, _QueryHelper);
                    this.GridDataArts.ItemsSource = rows;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridDataDocs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var ut = WaitCursor())
                {
                    // Because && binds tighter than ||, this passes when e is null (a menu-item
                    // call) or when the click came from inside a grid cell, so double-clicks on
                    // headers or empty space do nothing.
                    if (e == null || e.OriginalSource is DependencyObject && UIHelper.TryFindParent<CellItemsControl>((DependencyObject)e.OriginalSource) != null)
                    {
                        var doc = GridControlHelper.GetFocusedItem<ControlDescuentosPorDocumento>(this.GridDataDocs);
                        if (doc == null) return;
                        // Always opens the document as a sales invoice and hands over the
                        // wait-cursor handle.
                        App.ViewDocument(Application.Current.MainWindow, TipoDoc.FACTURA_VENTA, doc.IDDocumento, ut);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ShowAutentications(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var ut = WaitCursor())
                {
                    // Opens a separate non-modal GridDescuentos window for the focused document,
                    // so the user can keep working on this screen.
                    var doc = GridControlHelper.GetFocusedItem<ControlDescuentosPorDocumento>(this.GridDataDocs);
                    if (doc == null) return;

                    var winAutet = new GridDescuentos(doc.IDDocumento);
                    winAutet.Show();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridDataArts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var ut = WaitCursor())
                {
                    // Unlike the document grid, this checks nothing about where the click came
                    // from; any double-click with a focused row opens the document.
                    if (!(this.GridDataArts.GetFocusedRow() is ControlDescuentosPorArticulos art))
                        return;
                    App.ViewDocument(Application.Current.MainWindow, TipoDoc.FACTURA_VENTA, art.IDDocumento, ut);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ViewDocumentA_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Passing null args uses the path that needs no mouse event.
            this.GridDataArts_MouseDoubleClick(sender, null);
        }

        private void ViewDocumentD_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // A null event makes the cell-origin check pass, so the focused document opens
            // directly.
            this.GridDataDocs_MouseDoubleClick(sender, null);
        }
        private void ViewAutenticationsD_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.ShowAutentications(sender, null);
        }

        /// <summary>
        /// This handler and the next two turn off pending-audit mode when a filter leaves the
        /// user-discounts-only state that mode requires; RaisePropertyChanged pushes the change to
        /// the bound checkbox.
        /// </summary>
        private void CheckEdit_DescuentoLibre_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SoloPendientesAuditar)
                {
                    this.SoloPendientesAuditar = false;
                    RaisePropertyChanged(this, x => x.SoloPendientesAuditar);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CheckEdit_DescuentoPromociones_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SoloPendientesAuditar)
                {
                    this.SoloPendientesAuditar = false;
                    RaisePropertyChanged(this, x => x.SoloPendientesAuditar);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void CheckEdit_DescuentosTarjetas_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SoloPendientesAuditar)
                {
                    this.SoloPendientesAuditar = false;
                    RaisePropertyChanged(this, x => x.SoloPendientesAuditar);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        /// <summary>
        /// Pending-audit mode selects the custom filter and allows user discounts only; because the
        /// properties are plain auto-properties, each change must be raised by hand for the
        /// checkboxes to update.
        /// </summary>
        private void CheckEdit_SoloPendienteAuditar_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Rb_D_Spf.IsSelected = true;
                this.ShowDescuentoUsuarioD = true;
                this.ShowDescuentoPromosD = false;
                this.ShowDescuentoTarjetasD = false;

                RaisePropertyChanged(this, x => x.ShowDescuentoUsuarioD);
                RaisePropertyChanged(this, x => x.ShowDescuentoPromosD);
                RaisePropertyChanged(this, x => x.ShowDescuentoTarjetasD);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }

    /// <summary>
    /// Shows the element only for a ControlDescuentosPorDocumento that has no auditing user and a
    /// nonzero DtoUsuario. For example, DtoUsuario 10 with no auditor gives Visible; after
    /// BtnAuditarDoc stamps a user and the row refreshes, it gives Collapsed. Null and other types
    /// give Collapsed.
    /// </summary>
    public class VisibleIfNotNullAndDescuentoLibreConverter : MarkupExtension, IValueConverter
    {

        public VisibleIfNotNullAndDescuentoLibreConverter()
        {

        }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var visibilty = Visibility.Collapsed;

            if (value != null)
            {
                if (value is ControlDescuentosPorDocumento doc)
                    visibilty = doc.UsuarioAudiatado == null && doc.DtoUsuario != 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            return visibilty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; going back from Visibility to a row is not supported.
            throw new System.NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets XAML use the converter inline as a markup extension
            // without declaring it as a resource.
            return this;
        }
    }
}
