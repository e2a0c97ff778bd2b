/*
 * Shows a window for maintaining buy and sell quotations of every currency except the company's
 * own, stored against either a branch group or a single branch. The constructor builds the group
 * and branch choices, loads the currency grid and resets the entry form. Focusing a currency loads
 * its latest quotations into ListCotizaciones, which is updated in place rather than replaced. A
 * new quotation is typed into Actual, saved for the chosen group or branch, and then the list is
 * reloaded and the form reset. The window needs a company in the session and a ServerFacade, and
 * it throws otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using static IPoint.Commons.Utils.ExceptionHandler;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para MtoCotizaciones.xaml
    /// </summary>
    public partial class MtoCotizaciones : CasoUso
    {
        /// <summary>
        /// Holds the date, buy rate and sell rate being entered for the next quotation until it is
        /// saved.
        /// </summary>
        public class MonedaCotizacionAux
        {
            public decimal Compra { get; set; }
            public decimal Venta { get; set; }
            public DateTime Fecha { get; set; }
        }

        /// <summary>
        /// One choice in the branch and group selector: with Sucursal null it stands for the whole
        /// group, and ToString shows the branch name when a branch is set, otherwise the group
        /// name.
        /// </summary>
        public class SucursalGrupoItem
        {
            public GrupoSucursales Grupo { get; set; }
            public Sucursal Sucursal { get; set; }

            public override string ToString() => this.Sucursal != null ? this.Sucursal.Nombre : this.Grupo.Nombre;
        }

        #region Propiedades

        /// <summary>
        /// Hint text saying rates are relative to the company currency; it is set only when the
        /// company has a currency.
        /// </summary>
        public string TipCotizacion { get; set; }

        /// <summary>
        /// Quotations of the focused currency; RefreshCotizaciones adds and removes items on this
        /// same instance instead of assigning a new collection.
        /// </summary>
        public ObservableCollection<MonedaCotizacion> ListCotizaciones { get; set; }

        /// <summary>
        /// Group or branch picked for the next save; while null, NewCotizacion_Click does nothing,
        /// and it is cleared after each save.
        /// </summary>
        public SucursalGrupoItem SucursalGrupoActual { get; set; }

        private MonedaCotizacionAux _actual;
        /// <summary>
        /// Each set raises a change notification, so replacing the whole instance in NewActual is
        /// seen by listeners.
        /// </summary>
        public MonedaCotizacionAux Actual
        {
            get { return _actual; }
            set
            {
                _actual = value;
                this.RaisePropertyChanged(this, x => x.Actual);
            }
        }

        /// <summary>
        /// Can be null when no currency row is focused, which the focus handler checks.
        /// </summary>
        public Moneda CurrentMoneda => GridControlHelper.GetFocusedItem<Moneda>(this.GrdMonedas);

        #endregion

        #region Constructores

        public MtoCotizaciones(IIPointApp app) : base(app)
        {
            if (SessionManager.GetInstance().Empresa == null)
                throw new ErrorDeProgramacionException("Esta ventana solamente se puede abrir desde una empresa.");

            if (!(this.Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            this.ListCotizaciones = new ObservableCollection<MonedaCotizacion>();

            // Loads the branches together with their company and their groups, which the loop
            // below reads.
            List<Sucursal> listS = this.Facade.GetAllObject<Sucursal>(this._QueryHelper, true, x => x.Empresa, x => x.GruposSucursales);

            List<SucursalGrupoItem> listSGUnique = new List<SucursalGrupoItem>();
            // Each group gets one entry the first time it appears, and each branch gets one entry
            // per group. For example, branch A in G1 and G2, B in G1, and C in no group gives G1,
            // G1/A, G2, G2/A, G1/B, C.
            foreach (Sucursal s in listS)
            {
                if (s.GruposSucursales.Any())
                    foreach (GrupoSucursales grupo in s.GruposSucursales)
                    {
                        if (!listSGUnique.Any(x => x.Grupo != null && x.Grupo.ID == grupo.ID))
                            listSGUnique.Add(new SucursalGrupoItem { Grupo = grupo, Sucursal = null });
                        listSGUnique.Add(new SucursalGrupoItem { Grupo = grupo, Sucursal = s });
                    }
                else
                    listSGUnique.Add(new SucursalGrupoItem { Grupo = null, Sucursal = s });
            }

            // The controls used below exist only after InitializeComponent, so the choice list is
            // built first and assigned afterwards.
            this.InitializeComponent();

            this.CmbTreeSucursalGrupo.ItemsSource = listSGUnique;

            this.GrdCotizaciones.ClearGrouping();
            //De los nuevos—a los antiguos
            this.GrdCotizaciones.GroupBy(this.ColFecha, ColumnSortOrder.Descending);
            // Starts the form with today's date and zero rates.
            this.NewActual();

            this.RefreshMonedas();

            //Gadget
            IGadget g = (this.Facade as ServerFacade).GetGadgetCotizaciones();
            // The gadget area stays empty when the facade supplies no gadget.
            if (g != null)
                this.Gadget.Content = g.CreateGadget(null, this.GridGadgetContainer);

            Moneda m = SessionManager.GetInstance().Empresa.Moneda;
            if (m != null)
            {
                this.TipCotizacion = string.Format(Labels.MtoCotizaciones_TipCotizacionRespectoMonedaLocal, m.Nombre);
                this.RaisePropertyChanged(this, x => x.TipCotizacion);
            }
        }
        #endregion

        #region Overrides

        protected override Visual ModificationControlContainer => null;

        /// <summary>
        /// Obtiene el Control que contiene el título del caso de uso
        /// </summary>
        public override FrameworkElement ContentTitleElement => this.ContentTitle;

        #endregion

        #region Methods

        #region Private Methods

        private void NewActual()
        {
            // Keeps only the date part, so the time is midnight.
            this.Actual = new MonedaCotizacionAux { Fecha = DateTime.Now.Date };
        }

        private void RefreshMonedas()
        {
            // Filters out the company's own currency from the currency grid.
            this.GrdMonedas.ItemsSource = this.Facade.GetAllObject<Moneda>(this._QueryHelper, true).Where(x => x.IDMoneda != this.Facade.Empresa.Moneda?.ID).ToList();
        }

        private void RefreshCotizaciones()
        {
            // Requests at most 100 of the latest quotations for the focused currency, so callers
            // must ensure a currency is focused.
            List<MonedaCotizacion> list = (this.Facade as ServerFacade).GetLastCotizaciones(this.CurrentMoneda.GetEntityID(), 100, this._QueryHelper);
            // Matching uses the default equality of MonedaCotizacion; ToList copies each
            // difference before the adds and removes change the collection being compared.
            list.Except(this.ListCotizaciones).ToList().ForEach(x => ListCotizaciones.Add(x));
            this.ListCotizaciones.Except(list).ToList().ForEach(x => ListCotizaciones.Remove(x));
        }

        #endregion

        #region Event Handlers

        private void Monedas_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Focus can move to no row, and then there is nothing to load.
                if (this.CurrentMoneda == null)
                    return;
                this.RefreshCotizaciones();
                this.RaisePropertyChanged(this, x => x.CurrentMoneda);
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                this.RefreshMonedas();
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void NewCotizacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a chosen group or branch, nothing is saved.
                if (this.SucursalGrupoActual == null)
                    return;
                using (this.WaitCursor())
                {
                    Sucursal S = null;
                    GrupoSucursales G = null;
                    // Only one of S and G is set: a group entry saves against the group, and a
                    // branch entry saves against the branch.
                    if (this.SucursalGrupoActual.Sucursal == null)
                        G = this.SucursalGrupoActual.Grupo;
                    else
                        S = this.SucursalGrupoActual.Sucursal;
                    (this.Facade as ServerFacade).SaveMonedaCotizacion(this.CurrentMoneda.GetEntityID(), this.Actual.Fecha, this.Actual.Compra, this.Actual.Venta, S.GetEntityID(), G.GetEntityID());
                    // After saving, the choice is cleared, the list is reloaded and the form is
                    // reset, so a second click needs a new choice.
                    this.SucursalGrupoActual = null;
                    this.RaisePropertyChanged(this, x => x.SucursalGrupoActual);
                    this.RefreshCotizaciones();
                    this.NewActual();
                }
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The focused quotation is captured before RemoveFromGrid changes the grid.
                MonedaCotizacion cot = GridControlHelper.GetFocusedItem<MonedaCotizacion>(this.GrdCotizaciones);
                if (cot == null)
                    return;
                using (this.WaitCursor())
                {
                    // The server delete runs only when RemoveFromGrid returns a removed item.
                    if(this.RemoveFromGrid<MonedaCotizacion>(this.GrdCotizaciones, this.ListCotizaciones, false) != null)
                    {
                        (this.Facade as ServerFacade).DeleteMonedaCotizacion(cot);
                        // The deletion is already stored, so the window is not left marked as
                        // modified.
                        base.IsModified = false;
                    }
                }
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Cotizaciones_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // Remove is enabled only while a quotation row has focus.
                this.bRemove.IsEnabled = GridControlHelper.GetFocusedItem<MonedaCotizacion>(this.GrdCotizaciones) != null;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #endregion
    }
}
