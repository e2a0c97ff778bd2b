/*
 * Lets the user see and edit which payment types each branch accepts. The constructor gathers the
 * available payment types and fills the branch/group selector, then calls UpdateMedios to load the
 * grid. The field _SucursalActual drives the mode: it holds the session's branch, or is null when
 * there is none, and then every branch is listed and can be chosen. Adding saves the chosen types
 * for either one branch or a whole group. Removing takes one type off one branch and saves that
 * branch. After a change, UpdateMedios reloads the grid rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.Properties;

namespace BeldeVik.Ediciones.Sucursales
{
    public partial class MtoMediosPagoSucursal : CasoUso
    {
        /// <summary>
        /// The session's branch, reloaded by ID, or null for all-branches mode; both the
        /// constructor and UpdateMedios branch on it.
        /// </summary>
        private Sucursal _SucursalActual;
        public List<TipoMedioPago> TipoMedioPagoLookup { get; set; }
        /// <summary>
        /// Grid rows, one per branch and enabled payment type pair, rebuilt on each UpdateMedios
        /// call.
        /// </summary>
        public ObservableCollection<TipoMedioPagoSucursal> ListTipoMedioPagoSucursal { get; set; }
        /// <summary>
        /// Selected item of CmbSucursales; NewMedio_Click does nothing while it is null.
        /// </summary>
        public SucursalGrupoItem SucursalGrupoActual { get; set; }
        public MtoMediosPagoSucursal(IIPointApp app) : base(app)
        {
            // The add and remove handlers cast Facade to ServerFacade, so any other facade is
            // rejected here.
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            TipoMedioPagoLookup = new List<TipoMedioPago>();
            TipoMedioPagoLookup.Add(Facade.GetTipoMedioPagoEfectivo(_QueryHelper));
            TipoMedioPagoLookup.Add(Facade.GetTipoMedioPagoCheque(_QueryHelper));
            TipoMedioPagoLookup.Add(Facade.GetTipoMedioPagoTarjetaCredito(_QueryHelper));
            TipoMedioPagoLookup.Add(Facade.GetTipoMedioPagoTarjetaFidelizacion(_QueryHelper));
            TipoMedioPagoLookup.Add(Facade.GetTipoMedioPagoVale(_QueryHelper));

            // External payment types go after the five fixed ones, so the list keeps that order.
            TipoMedioPagoLookup.AddRange(Facade.GetTiposMediosPagoExternos(_QueryHelper));

            ListTipoMedioPagoSucursal = new ObservableCollection<TipoMedioPagoSucursal>();
            IsModificationControlEnabled = false;
            InitializeComponent();

            _SucursalActual = SessionManager.GetInstance().Sucursal;
            if (_SucursalActual == null)
            {
                // Loads groups along with payment types because the selector items below are built
                // from each branch's groups.
                var sucs = Facade.GetAllObject<Sucursal>(_QueryHelper, true, x => x.TiposMediosPagoHabilitados, x => x.GruposSucursales);
                List<SucursalGrupoItem> items = new List<SucursalGrupoItem>();
                foreach (var item in sucs)
                {
                    if (item.GruposSucursales.Any())
                    {
                        foreach (var grupo in item.GruposSucursales)
                        {
                            // Adds one header item per group, with Sucursal null, the first time
                            // that group's ID appears. Example: A in G1, B in G1 and G2, C in no
                            // group gives G1, A, B, G2, B, C, so a branch in two groups appears
                            // twice.
                            if (!items.Any(x => x.Grupo != null && x.Grupo.ID == grupo.ID))
                                items.Add(new SucursalGrupoItem() { Grupo = grupo, Sucursal = null });
                            items.Add(new SucursalGrupoItem() { Grupo = grupo, Sucursal = item });
                        }
                        
                    }
                    else
                    {
                        // A branch with no group gets a single item with Grupo null, which
                        // ToString shows by the branch name.
                        items.Add(new SucursalGrupoItem() { Grupo = null, Sucursal = item });
                    }
                }
                CmbSucursales.ItemsSource = items;
            }
            else
            {
                // Reloads the session's branch by ID with its payment types and groups included,
                // since both are read below.
                _SucursalActual = this.Facade.GetObjectByID<Sucursal>(this._SucursalActual.ID, this._QueryHelper, true, x => (object)x.TiposMediosPagoHabilitados, x => (object)x.GruposSucursales);
                List<SucursalGrupoItem> items = new List<SucursalGrupoItem>();
                if (_SucursalActual.GruposSucursales.Any())
                {
                    foreach (var grupo in _SucursalActual.GruposSucursales)
                    {
                        if (!items.Any(x => x.Grupo != null && x.Grupo.ID == grupo.ID))
                            items.Add(new SucursalGrupoItem() { Grupo = grupo, Sucursal = null });
                        items.Add(new SucursalGrupoItem() { Grupo = grupo, Sucursal = _SucursalActual });
                    }
                    
                }
                else
                {
                    items.Add(new SucursalGrupoItem() { Grupo = null, Sucursal = _SucursalActual });
                }
                CmbSucursales.ItemsSource = items;
                // With a session branch the selector is fixed to that branch and cannot be
                // changed.
                CmbSucursales.IsEnabled = false;

                // Preselects the first item whose branch has the session branch's ID. A branch in
                // several groups has several items, so the one under its first group wins.
                SucursalGrupoActual = items.Where(x => x.Sucursal != null && x.Sucursal.ID == _SucursalActual.ID).FirstOrDefault();
                RaisePropertyChanged<MtoMediosPagoSucursal>(this, x => x.SucursalGrupoActual);
            }
            UpdateMedios();
        }

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        private void NewMedio_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (SucursalGrupoActual == null)
                    return;
                // The waiter is passed to the message calls below.
                using (WaitCursorHelper waiter = this.WaitCursor())
                {
                    List<TipoMedioPago> selected = new List<TipoMedioPago>();
                    foreach (TipoMedioPago tm in LstMedios.SelectedItems)
                        selected.Add(tm);
                    if (selected.Count == 0)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, Messages.MtoMedioPagoSucursal_SelectMedioPago, waiter);
                        return;
                    }

                    //Buscamos si es general o si hay una sucursal selecccionada
                    Sucursal sucursal = null;
                    GrupoSucursales grupo = null;
                    // A group header item has no branch, so the types are saved for the group. Any
                    // other item saves them for its branch only, and the other argument stays
                    // null.
                    if (SucursalGrupoActual.Sucursal == null)
                        grupo = SucursalGrupoActual.Grupo;
                    else
                        sucursal = SucursalGrupoActual.Sucursal;
                        
                    (Facade as ServerFacade).SaveSucursalTiposMedioPago(sucursal, grupo, selected);
                    UpdateMedios();
                    // In all-branches mode the selection is cleared after saving, so the next add
                    // needs a fresh choice.
                    if (SessionManager.GetInstance().Sucursal == null)
                    {
                        SucursalGrupoActual = null;
                        RaisePropertyChanged<MtoMediosPagoSucursal>(this, x => x.SucursalGrupoActual);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }




        private void bRemoveMedio_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waiter = this.WaitCursor())
                {
                    // Gets the row to delete; a null result means nothing is removed or saved.
                    TipoMedioPagoSucursal tms = this.RemoveFromGrid(GrdMedios, ListTipoMedioPagoSucursal, false);
                    if (tms != null)
                    {
                        if (!MessageHandler.ShowConfirmDeleteMessage(this.ContainerWindow, typeof(TipoMedioPagoSucursal), waiter))
                            return;
                        // Starts tracking on the branch before its payment type collection is
                        // changed, then saves the whole branch.
                        tms.Suc.StartNulleableTracking();
                        tms.Suc.TiposMediosPagoHabilitados.Remove(tms.Tipo);
                        (Facade as ServerFacade).SaveSucursal(tms.Suc);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // The remove button is enabled only while a grid row has focus.
                this.bRemoveMedio.IsEnabled = GridControlHelper.GetFocusedItem<TipoMedioPagoSucursal>(this.GrdMedios) != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Rebuilds the grid rows from freshly loaded data after the query context is recreated. In
        /// all-branches mode every branch's enabled types are added; otherwise the session branch
        /// is reloaded by ID and only its types are listed, and _SucursalActual is replaced.
        /// </summary>
        private void UpdateMedios()
        {
            _QueryHelper.ReCreateContext();
            ListTipoMedioPagoSucursal.Clear();
            if (_SucursalActual == null)
            {
                var sucs = this.Facade.GetAllObject<Sucursal>(this._QueryHelper, true, x => (object)x.TiposMediosPagoHabilitados);
                foreach (Sucursal s in sucs)
                    s.TiposMediosPagoHabilitados.ToList().ForEach(t => this.ListTipoMedioPagoSucursal.Add(new TipoMedioPagoSucursal(s, t)));
            }
            else
            {
                _SucursalActual = this.Facade.GetObjectByID<Sucursal>(this._SucursalActual.ID, this._QueryHelper, true, x => (object)x.TiposMediosPagoHabilitados);
                _SucursalActual.TiposMediosPagoHabilitados.ToList().ForEach(t => this.ListTipoMedioPagoSucursal.Add(new TipoMedioPagoSucursal(this._SucursalActual, t)));
            }

        }

        /// <summary>
        /// Grid row pairing a branch with one of its enabled payment types; removal uses Suc to
        /// find the branch to update and save.
        /// </summary>
        public class TipoMedioPagoSucursal
        {
            public TipoMedioPagoSucursal(Sucursal s, TipoMedioPago t)
            {
                Suc = s;
                Tipo = t;
            }
            public TipoMedioPago Tipo { get; set; }
            public Sucursal Suc { get; set; }

        }
        /// <summary>
        /// Selector item: Sucursal null means a whole group, Grupo null means a branch with no
        /// group, and both set means a branch under one of its groups.
        /// </summary>
        public class SucursalGrupoItem
        {
            public GrupoSucursales Grupo { get; set; }
            public Sucursal Sucursal { get; set; }

            /// <summary>
            /// Items built here never have both properties null, so falling back to Grupo.Nombre
            /// only happens for group headers.
            /// </summary>
            public override string ToString()
            {
                if (Sucursal != null)
                    return Sucursal.Nombre;
                return Grupo.Nombre;
            }
        }
    }
}
