/*
 * Maintains promotion groups: the base maintenance class shows the master grid of
 * PromocionesGrupo, and this screen adds a branch list, a detail grid of ordered PromocionEnGrupo
 * rows and a grid of test invoices. ActualChanged copies the current group's members into
 * ListDetail and points each row's Aux properties at its persisted disabling relations; the user
 * edits ListDetail and those Aux lists. DoSave rejects mutual disabling and disabling of a row
 * with equal or lower Orden, and SaveEntity then merges the edited state back into the entity
 * before the facade persists it. The toolbars are built in code once every tagged control has
 * raised Initialized. FacturasTest is shared by the test-grid handlers and ActualChanged, which
 * resets its results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;
using IPoint.Commons.Utils;
using System.Collections;
using BeldeVik.Busquedas;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Busquedas;
using IPoint.Common.BL.Utils;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.Controls;
using IPoint.Promociones.Commons;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.ComponentModel;
using IPoint.Server.BL;
using BeldeVik.Misc;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using DevExpress.Utils;

namespace BeldeVik.Mantenimientos
{
    public partial class MtoGrupoReglasPromociones : MtoBasico<PromocionesGrupo>, INotifyPropertyChanged
    {
        /// <summary>
        /// Narrows the base Facade to ServerFacade with "as", so if the base object is of another
        /// type this yields null and every Facade call in this class throws.
        /// </summary>
        public ServerFacade Facade { get { return base.Facade as ServerFacade; } }

        /// <summary>
        /// Controls captured by Controls_Initialized through their XAML Tag; each stays null until
        /// its control initialises, which is why UpdateControls and ActualChanged check them before
        /// use.
        /// </summary>
        private ListBoxEdit ListSucursales;
        private GridControl DetailGrid;
        private BarManager DetailBarManager;
        private BarContainerControl ListBarDetail;
        private BarButtonItem BtnBarNewDetail;
        private BarButtonItem BtnBarDeleteDetail;
        private GridControl GridTest;
        private BarContainerControl ListBarDetailTest;

        /// <summary>
        /// Loaded once in Initialize; NewItem uses them to find, by ID, the loaded instances that
        /// match the session's Empresa and Sucursal.
        /// </summary>
        private List<Empresa> Empresas;
        private List<Sucursal> Sucursales;
        /// <summary>
        /// Working copy of the current group's members and the detail grid's ItemsSource; created
        /// in Controls_Initialized, filled in ActualChanged, edited by the detail handlers and
        /// merged into the entity by SaveEntity.
        /// </summary>
        public ObservableCollection<PromocionEnGrupo> ListDetail { get; set; }        
        /// <summary>
        /// Full list from the facade. The lookup built in Initialize shows only the first entry per
        /// Nombre, and SaveEntity uses this full list to expand a chosen name to every promotion
        /// that shares it.
        /// </summary>
        private List<PromocionFinanciera> PromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo;
        /// <summary>
        /// Rows of the test grid; each entry holds a Factura and the Mensaje written by
        /// bExecTest_ItemClick. It is a plain List, so changes are announced by hand with
        /// RaisePropertyChanged and RefreshData.
        /// </summary>
        public List<MtoReglasPromociones.TestFacturaPromo> FacturasTest { get; set; }

        #region Constructor
        public MtoGrupoReglasPromociones(IIPointApp app)
            : base(app)
        {
            // Created here, before any handler runs, so ActualChanged and the test buttons can
            // enumerate it while it is still empty.
            FacturasTest = new List<MtoReglasPromociones.TestFacturaPromo>();                        
            MtoControl.Grid.Columns["TipoPromocionComision"].ReadOnly = true; // the screen's filter fixes it
        }
        #endregion

        #region Base methods

        protected override List<PromocionesGrupo> NewItemList()
        {
            // The master list comes from the facade, filtered by the screen's query helper.
            return Facade.GetAllPromocionesGrupo(this._QueryHelper);
        }

        /// <summary>
        /// Runs two validations before the base save and returns false on the first failure, after
        /// showing its message. The first rejects two promotions that disable each other; the
        /// second rejects any promotion that disables one with an equal or lower Orden. Rows with
        /// no disabling list (null Aux) are skipped by both passes.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Circularidad
            foreach (PromocionEnGrupo promo in ListDetail)
            {
                IList promosDeshabilitaList = (promo.PromocionesDeshabilitaAux as IList);
                if (promosDeshabilitaList == null)
                    continue;

                // HayCircularidad inspects the whole of ListDetail, not only promo, so its answer
                // is the same on every pass; it is only reached once some row has a non-null
                // disabling list.
                if (HayCircularidad())
                {
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.MtoGrupoReglasPromociones_CircularidadDeshabilitacionPromos, wait);
                    return false;
                }
            }

            foreach (PromocionEnGrupo promo in ListDetail)
            {
                IList promosDeshabilitaList = (promo.PromocionesDeshabilitaAux as IList);
                if (promosDeshabilitaList == null)
                    continue;

                List<PromocionEnGrupo> promosDeshabilita = promosDeshabilitaList.Cast<PromocionEnGrupo>().ToList();

                // Example: a row with Orden 2 may disable rows with Orden 3 or 4, but disabling a
                // row with Orden 2 or 1 fails the save. Because the test is <=, a row that lists
                // itself also fails.
                if (promosDeshabilita.Where(x => x.Orden <= promo.Orden).Any())
                {
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.MtoGrupoReglasPromociones_DeshabilitacionOrdenMenor, wait);
                    return false;
                }
            }

            // Both checks passed, so the save continues in the base class.
            return base.DoSave(closing, wait);
        }

        /// <summary>
        /// Merges the screen state into the entity by removing what is gone and adding what is new,
        /// so items present in both are left in place instead of being rebuilt. Branches come from
        /// the list's selection, members from ListDetail, and each member's three disabling
        /// relations from its Aux properties; after that the facade saves the group.
        /// </summary>
        protected override void SaveEntity(PromocionesGrupo e, WaitCursorHelper wait)
        {
            #region Parte común
            // Entity Sucursales            

            List<Sucursal> selectedSucursales = ListSucursales.SelectedItems.Cast<Sucursal>().ToList();
            // Except uses the entities' default equality. ToList takes a snapshot first, so the
            // loop never enumerates the collection it is changing.
            e.Sucursales.Except(selectedSucursales).ToList().ForEach(x => e.Sucursales.Remove(x));
            selectedSucursales.Except(e.Sucursales).ToList().ForEach(x => e.Sucursales.Add(x));

            // Entity PromocionesEnGrupo
            e.PromocionesEnGrupo.Except(ListDetail).ToList().ForEach(x => e.PromocionesEnGrupo.RemoveWithDelete(x));
            // Members removed from the grid were dropped with RemoveWithDelete on the line above;
            // rows present only in ListDetail are appended here.
            ListDetail.Except(e.PromocionesEnGrupo).ToList().ForEach(x => e.PromocionesEnGrupo.Add(x));

            // Snapshot of the group's final members, taken after the add and remove above; the
            // three loops below run over it.
            List<PromocionEnGrupo> promosEnGrupoRemains = e.PromocionesEnGrupo.ToList();

            // Entity PromocionesDeshabilita: Quitar y agregar las nuevas relaciones de deshabilitación
            foreach (PromocionEnGrupo promo in promosEnGrupoRemains)
            {
                // A null Aux means nothing was chosen for this row. It is treated as an empty
                // list, so every existing disabling relation of the row is removed.
                IEnumerable<PromocionEnGrupo> promosDeshabilitaFromGrid = (promo.PromocionesDeshabilitaAux == null) ? new List<PromocionEnGrupo>() : (promo.PromocionesDeshabilitaAux as IList).Cast<PromocionEnGrupo>();

                promo.PromocionesDeshabilita.Except(promosDeshabilitaFromGrid).ToList().ForEach(x => promo.PromocionesDeshabilita.Remove(x));
                promosDeshabilitaFromGrid.Except(promo.PromocionesDeshabilita).ToList().ForEach(x => promo.PromocionesDeshabilita.Add(x));                
            }

            // Entity PlanesPagosDeshabilita: Quitar y agregar las nuevas relaciones de deshabilitación
            foreach (PromocionEnGrupo promo in promosEnGrupoRemains)
            {
                // Same merge for payment plans; a null Aux again becomes an empty list.
                List<PlanPagos> ppDeshabilita = promo.PlanesPagosDeshabilitaAux != null ? (promo.PlanesPagosDeshabilitaAux as IList).Cast<PlanPagos>().ToList() : new List<PlanPagos>();

                // Plans are matched by ID rather than by reference, so a lookup instance and an
                // entity instance of the same plan count as equal and are not removed and
                // re-added.
                List<PlanPagos> removedPlanesPagosDeshabilita = promo.PlanesPagosDeshabilita.Where(x => !ppDeshabilita.Select(p => p.ID).Contains(x.ID)).ToList();
                List<PlanPagos> addedPlanesPagosDeshabilita = ppDeshabilita.Where(x => !promo.PlanesPagosDeshabilita.Select(p => p.ID).Contains(x.ID)).ToList();

                removedPlanesPagosDeshabilita.ForEach(x => promo.PlanesPagosDeshabilita.Remove(x));
                addedPlanesPagosDeshabilita.ForEach(x => promo.PlanesPagosDeshabilita.Add(x));
            }

            // Entity PromocionesFinancieraDeshabilita: Quitar y agregar las nuevas relaciones de deshabilitación
            foreach (PromocionEnGrupo promo in promosEnGrupoRemains)
            {
                // Financial promotions chosen in the grid; the lookup offers one entry per Nombre,
                // so the selection holds just one instance per name.
                List<PromocionFinanciera> promosFDeshabilita = promo.PromocionesFinancieraDeshabilitaAux != null ? (promo.PromocionesFinancieraDeshabilitaAux as IList).Cast<PromocionFinanciera>().ToList() : new List<PromocionFinanciera>();

                // Agregar las promociones financieras con el mismo nombre que las que se van a deshabilitar
                List<PromocionFinanciera> cpAgregar = PromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo.Where(x => !promosFDeshabilita.Select(p => p.ID).Contains(x.ID) && promosFDeshabilita.Select(y => y.Nombre).Distinct().Contains(x.Nombre)).ToList();
                // Example: the user picked ID 5, named "A", and the full list holds IDs 5, 8 and 9
                // all named "A"; IDs 8 and 9 are added here, so the relation covers all three.
                cpAgregar.ForEach(x => promosFDeshabilita.Add(x));

                // Removals and additions are again worked out by ID against the expanded list.
                List<PromocionFinanciera> removedPromosFDeshabilita = promo.PromocionesFinancieraDeshabilita.Where(x => !promosFDeshabilita.Select(p => p.ID).Contains(x.ID)).ToList();
                List<PromocionFinanciera> addedPromosFDeshabilita = promosFDeshabilita.Where(x => !promo.PromocionesFinancieraDeshabilita.Select(p => p.ID).Contains(x.ID)).ToList();

                removedPromosFDeshabilita.ForEach(x => promo.PromocionesFinancieraDeshabilita.Remove(x));
                addedPromosFDeshabilita.ForEach(x => promo.PromocionesFinancieraDeshabilita.Add(x));
            }
            #endregion

            // Called only after all collections have been merged, so the facade receives the final
            // state of the group.
            Facade.SaveGrupoPromociones(e);
        }

        /// <summary>
        /// InitializeComponent runs first because Controls_Initialized fires while the XAML loads
        /// and the lookup resources read below are defined in that XAML. The lookups are filled
        /// from the facade before the init parameters are returned.
        /// </summary>
        protected override MtoBasico<PromocionesGrupo>.InitParams Initialize()
        {
            InitializeComponent();

            // Sorted by name for the branch list and its lookup.
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(this._QueryHelper).OrderBy(x => x.Nombre).ToList();
            Empresas = Facade.GetAllEmptyObject<Empresa>(this._QueryHelper);

            ((CollectionViewSource)Resources["EmpresasLookup"]).Source = Empresas;
            ((CollectionViewSource)Resources["SucursalLookup"]).Source = Sucursales;
            ((CollectionViewSource)Resources["PlanesPDeshabilitaLookup"]).Source = Facade.GetAllEmptyObject<PlanPagos>(this._QueryHelper, true, x => x.TarjetaCredito).OrderBy(x => x.TarjetaCredito.Nombre).ThenBy(x => x.Cuotas).ToList();
            // Kept in a field because SaveEntity needs every instance. The lookup on the next line
            // keeps only the first entry of each Nombre, so the user picks by name.
            PromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo = Facade.GetPromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo(this._QueryHelper, true);
            ((CollectionViewSource)Resources["PromosFDeshabilitaLookup"]).Source = PromocionesFinancierasVigentesFuturoODeshabilitanAlgunaPromocionGrupo.GroupBy(x => x.Nombre).Select(g => g.First()).ToList();

            // The master grid is MtoControl; copying and removing groups are both enabled.
            MtoBasico<PromocionesGrupo>.InitParams p = new MtoBasico<PromocionesGrupo>.InitParams();
            p.ControlBasico = this.MtoControl;            
            p.CanCreateCopy = true;
            p.CanRemove = true;
            return p;
        }

        /// <summary>
        /// Resets the screen for the newly current group: branch selection, change tracking on its
        /// collections, test results and the detail grid. When there is no current group, or the
        /// branch list is not ready, only the branch selection is cleared and the rest keeps its
        /// previous content.
        /// </summary>
        public override void ActualChanged()
        {
            // Limpiar seleccion de sucursales
            if (ListSucursales != null)
            {
                // Removes the first selected item until none remain.
                while (ListSucursales.SelectedItems.Count > 0)
                {
                    ListSucursales.SelectedItems.Remove(ListSucursales.SelectedItems[0]);
                }
            }

            // Both cases stop here, after the selection has been cleared.
            if (Actual == null || ListSucursales == null) return;

            // Marcar sucursales relacionadas
            foreach (var item in Actual.Sucursales)
                ListSucursales.SelectedItems.Add(item);

            // Start Trackings de las relaciones de sucsales            
            Actual.PromocionesEnGrupo.StartCollectionTrackings();
            // StartCollectionTrackings is called on the member collection above and, for each
            // member, on its three disabling collections, before the grid can edit them.
            foreach (PromocionEnGrupo pg in Actual.PromocionesEnGrupo)
            {
                pg.PromocionesDeshabilita.StartCollectionTrackings();
                pg.PromocionesFinancieraDeshabilita.StartCollectionTrackings();
                pg.PlanesPagosDeshabilita.StartCollectionTrackings();
            }            

            // Limpieza de facutaras de test
            FacturasTest.ForEach(x => {
                // Results computed for the previous group no longer apply, so each test invoice's
                // message and invoice and line discounts are set back to zero.
                x.Mensaje = "";
                x.Factura.DescuentoPromoReglas = 0;
                x.Factura.Lineas.ToList().ForEach(l => l.DescuentoPromoReglas = 0);
            });
            // Assumes GridTest has already been captured by Controls_Initialized.
            GridTest.RefreshData();

            // Poblar grilla de promos relacionadas
            ListDetail.Clear();
            if (Actual != null)
            {
                foreach (PromocionEnGrupo pe in Actual.PromocionesEnGrupo)
                {
                    ListDetail.Add(pe);

                    // The Aux properties the detail grid edits start out as the persisted relation
                    // collections; SaveEntity later reads Aux back into those collections.
                    pe.PromocionesDeshabilitaAux = pe.PromocionesDeshabilita;
                    pe.PlanesPagosDeshabilitaAux = pe.PlanesPagosDeshabilita;
                    pe.PromocionesFinancieraDeshabilitaAux = pe.PromocionesFinancieraDeshabilita;
                }

                // Poblar lookup de Promociones deshabilitadas
                ((CollectionViewSource)Resources["PromocionesDeshabilitaLookup"]).Source = ListDetail.OrderBy(x => x.Orden).ToList();
            }            
        }

        /// <summary>
        /// Acts only once the detail buttons and grid exist. For a new, unsaved group both detail
        /// buttons stay disabled, and Delete also needs a focused row. The branch list can only be
        /// edited when the session has no fixed Sucursal.
        /// </summary>
        public override void UpdateControls()
        {
            if (BtnBarDeleteDetail != null && DetailGrid != null && BtnBarNewDetail != null)
            {
                bool isNew = State == EditState.Nuevo;
                BtnBarDeleteDetail.IsEnabled = !isNew && DetailGrid.GetFocusedItem<PromocionEnGrupo>() != null;
                BtnBarNewDetail.IsEnabled = !isNew;

                this.ListSucursales.IsEnabled = App.SessionManager.Sucursal == null;
            }
        }       

        protected override void DeleteEntity(PromocionesGrupo e, WaitCursorHelper wait)
        {
            // The group is deleted through the facade by its entity ID.
            Facade.DeletePromocionesGrupo(e.GetEntityID());
        }

        protected override void Delete(WaitCursorHelper wait)
        {
            // If nothing is current after the base delete, the detail rows are cleared and the
            // screen is flagged as modified.
            base.Delete(wait);

            if (Actual == null)
            {
                ListDetail.Clear();

                IsModified = true;
            }
        }

        

        /// <summary>
        /// New groups start today with TipoPromocionComision DtoPromociones, the value the
        /// read-only column set up in the constructor expects. A fixed session branch is
        /// preselected and a fixed session company is assigned, both looked up by ID in the lists
        /// loaded in Initialize.
        /// </summary>
        public override object NewItem()
        {
            PromocionesGrupo r = new PromocionesGrupo()
            {
                VigenciaDesde = DateTime.Now,
                TipoPromocionComision = TipoPromocionComision.DtoPromociones
            };

            // First throws InvalidOperationException when the session's branch is not in
            // Sucursales.
            if (App.SessionManager.Sucursal != null)
                r.Sucursales.Add(Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).First());

            // FirstOrDefault leaves Empresa null when the session's company is not in Empresas.
            if (App.SessionManager.Empresa != null)
                r.Empresa = Empresas.Where(x => x.ID == App.SessionManager.Empresa.ID).FirstOrDefault();

            return r;
        }

        /// <summary>
        /// Copies the header fields and the branches, and prefixes the name with the copy label.
        /// Each member becomes a new PromocionEnGrupo with the same Orden, Promocion and
        /// percentages. PromocionesDeshabilita is set to null and the plan and financial disabling
        /// lists are not copied, so the copy starts with no disabling relations.
        /// </summary>
        public override object NewItemCopy()
        {
            PromocionesGrupo p = new PromocionesGrupo()
            {
                VigenciaDesde = Actual.VigenciaDesde,
                VigenciaHasta = Actual.VigenciaHasta,
                TipoPromocionComision = Actual.TipoPromocionComision,
                Descripcion = Actual.Descripcion,
                Nombre = IPoint.Commons.UI.Properties.Labels.CreateCopy_ItemName + " " + Actual.Nombre,
                Empresa = Actual.Empresa                
            };

            foreach (Sucursal s in Actual.Sucursales)
                p.Sucursales.Add(s);

            // The copy's members are built from the current group's entity collection, not from
            // ListDetail.
            foreach (PromocionEnGrupo reg in Actual.PromocionesEnGrupo)
            {
                p.PromocionesEnGrupo.Add(new PromocionEnGrupo()
                {
                    DeshabilitarPlanPagosConDtoFactura = reg.DeshabilitarPlanPagosConDtoFactura,
                    DeshabilitarPlanPagosCuotasMayor = reg.DeshabilitarPlanPagosCuotasMayor,
                    Orden = reg.Orden,
                    TipoEmpleado = reg.TipoEmpleado,
                    Promocion = reg.Promocion,
                    PromocionesDeshabilita = null,
                    PtajeComision = reg.PtajeComision,
                    PtajePagaTercero = reg.PtajePagaTercero
                });
            }

            return p;
        }

        /// <summary>
        /// For a group that was never saved, its branches and members are cleared and every detail
        /// row is marked as deleted before the base cancel. The rule popup button is switched off
        /// in all cases; this assumes the toolbar has already been built.
        /// </summary>
        protected override bool DoCancel(WaitCursorHelper wait)
        {
            if (Actual.IsNewEntity())
            {
                if (Actual != null)
                {
                    Actual.Sucursales.Clear();
                    Actual.PromocionesEnGrupo.Clear();
                }

                foreach (PromocionEnGrupo promo in ListDetail)
                    promo.MarkAsDeleted();
            }

            // Desactivar boton de Regla de Promoción Popup
            DetailBarManager.Items.Where(x => x.Name == "bPromoRulePopup").FirstOrDefault().IsEnabled = false;

            return base.DoCancel(wait);
        }

        /// <summary>
        /// Refreshes the buttons, then limits the disabling lookup to rows with a higher Orden than
        /// the focused one. Example: with rows of Orden 1, 2 and 3 and focus on 2, the lookup holds
        /// only row 3. A focused row also enables the rule popup button.
        /// </summary>
        private void DetailView_FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                UpdateControls();

                PromocionEnGrupo focused = DetailGrid.GetFocusedItem<PromocionEnGrupo>();
                if (focused == null) return;

                // Poblar lookup de Promociones deshabilitadas con las de orden mayor al focused
                ((CollectionViewSource)Resources["PromocionesDeshabilitaLookup"]).Source = ListDetail.Except(ListDetail.Where(x => x.Orden <= focused.Orden).ToList()).OrderBy(x => x.Orden).ToList();

                // Activar boton de Regla de Promoción Popup
                DetailBarManager.Items.Where(x => x.Name == "bPromoRulePopup").FirstOrDefault().IsEnabled = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens a multi-select promotion window filtered by the group's Empresa and by
        /// DtoPromociones. Each chosen promotion not already in ListDetail is loaded by ID and
        /// appended with the next Orden. Example: with Orden 1 to 3 present the new row gets 4;
        /// with an empty list it gets 1.
        /// </summary>
        private void NewDetail_Click(object sender, RoutedEventArgs ea)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    PromocionSelection win = SingletonEntitySelectionWindow<Promocion, PromocionSelection>.GetMulti(App, wait);
                    win.EmpresaFilter = Actual.Empresa;
                    win.Tipo = TipoPromocionComision.DtoPromociones;
                    win.ClearFilteredItems();

                    if (win.ShowPopup(this.ContainerWindow, wait))
                    {
                        // Entities: Agregar las promos al grid
                        foreach (var item in win.SelectedItemsList)
                        {
                            // Duplicates are matched by Promocion ID, so a promotion can appear
                            // only once in the group, and choosing it again does nothing.
                            if (!ListDetail.Where(x => x.Promocion.ID == item.ID).Any())
                            {
                                int nextOrden = ListDetail.Any() ? ListDetail.Max(x => x.Orden) + 1 : 1;

                                PromocionEnGrupo detail = new PromocionEnGrupo()
                                {
                                    Orden = nextOrden,
                                    Promocion = Facade.GetEmptyObjectByID<Promocion>(item.ID, this._QueryHelper),
                                };

                                ListDetail.Add(detail);
                                IsModified = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the promotion rule maintenance window maximised. When its grid loads, it selects
        /// the focused row's promotion if that promotion is in the grid's items; otherwise it shows
        /// an error and closes. The detail grid is refreshed once ShowPopup returns.
        /// </summary>
        private void PromoRulePopup_Click(object sender, RoutedEventArgs e)
        {
            using (var wait = WaitCursor())
            {
                PromocionEnGrupo focused = DetailGrid.GetFocusedItem<PromocionEnGrupo>();

                MtoReglasPromociones ruleWindow = new MtoReglasPromociones(this.App);

                // The handler is attached before ShowPopup so it is already in place when the
                // popup's grid loads; it captures focused and wait.
                ruleWindow.MtoControl.GridLoaded += (senderDel, eDel) =>
                {
                    try
                    {
                        ObservableCollection<Promocion> promosEnReglaPromoGrid = (ruleWindow.MtoControl.Grid.ItemsSource as ObservableCollection<Promocion>);
                        // Contains uses the collection's equality, so the popup grid must hold an
                        // instance that equals focused.Promocion.
                        if (promosEnReglaPromoGrid.Contains(focused.Promocion))
                            ruleWindow.MtoControl.Grid.SelectedItem = focused.Promocion;
                        else
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, "No se encontró la promocion en Regla de Promociones", wait);
                            ruleWindow.Close(wait);
                            // Mandar mensaje de no encontrada y cerrar sin procesar
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex, this, wait);
                    }
                };

                ruleWindow.IsPopupMaximized = true;
                ruleWindow.ShowPopup(this.ContainerWindow, wait);
                DetailGrid.RefreshData();
            }
        }

        /// <summary>
        /// Removes the focused row through RemoveFromGrid, then closes the gap in Orden. Example:
        /// with rows of Orden 1 to 4, deleting row 2 turns 3 and 4 into 2 and 3.
        /// </summary>
        private void DeleteDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PromocionEnGrupo selected = DetailGrid.GetFocusedItem<PromocionEnGrupo>();
                if (selected == null) return;

                this.RemoveFromGrid(DetailGrid, ListDetail, false);

                selected.Promocion = null; // Hack

                // Reordenar orden
                List<PromocionEnGrupo> promosMayores = ListDetail.Where(x => x.Orden > selected.Orden).ToList();
                promosMayores.ForEach(x => x.Orden--);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion Base methods

        #region Events
        /// <summary>
        /// Shared Initialized handler for the tagged XAML controls: it keeps a reference to each
        /// control according to its Tag. Because it runs once per control, it rebuilds nothing
        /// itself; it calls CreateDetailBarManagerItemsAndBars once the five controls it checks
        /// have arrived, and that method returns early on later calls.
        /// </summary>
        private void Controls_Initialized(object sender, EventArgs e)
        {
            try
            {
                // A null Tag becomes the empty string and matches no case.
                string tag = StringUtils.ToStringOrEmpty((sender as FrameworkElement).Tag);

                switch (tag)
                {
                    case "ListSucursales":
                        ListSucursales = sender as ListBoxEdit;
                        break;
                    case "ItemEmpresa":
                        // When the session fixes the company, the company field is hidden.
                        if (App.SessionManager.Empresa != null) ((FrameworkElement)sender).Visibility = Visibility.Collapsed;
                        break;
                    case "DetailGrid":
                        DetailGrid = sender as GridControl;
                        // ListDetail is created only here, so code that runs before the detail
                        // grid initialises sees it as null.
                        ListDetail = new ObservableCollection<PromocionEnGrupo>();
                        DetailGrid.ItemsSource = ListDetail;
                        break;
                    case "DetailBarManager":
                        DetailBarManager = sender as BarManager;
                        break;
                    case "ListBarDetail":
                        ListBarDetail = (sender as BarContainerControl);
                        break;
                    #region TEST GRID

                    case "ListBarDetailTest":
                        ListBarDetailTest = (sender as BarContainerControl);
                        break;
                    case "GridTest":
                        GridTest = (sender as GridControl);
                        break;
                        #endregion TEST GRID
                }

                if (DetailGrid != null && DetailBarManager != null
                                       && ListBarDetail != null
                       && GridTest != null && ListBarDetailTest != null)
                    CreateDetailBarManagerItemsAndBars();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }        

        private void RowUpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves the focused row one place earlier, then drops any disabling relations the
                // new order breaks.
                MoveListaPrecioOrden(-1);
                RemoveRelationshipsAfterOrderChange();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RowDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                // Moves the focused row one place later, then drops any disabling relations the
                // new order breaks.
                MoveListaPrecioOrden(1);
                RemoveRelationshipsAfterOrderChange();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void MtoControl_GridLoaded(object sender, EventArgs e)
        {
            try
            {
                // When the session fixes the company, the master grid's Empresa column is hidden,
                // removed from the column chooser and ungrouped.
                if (App.SessionManager.Empresa != null)
                {
                    MtoControl.Grid.Columns["Empresa.Nombre"].Visible = MtoControl.Grid.Columns["Empresa.Nombre"].ShowInColumnChooser
                             = false;
                    MtoControl.Grid.Columns["Empresa.Nombre"].GroupIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Changing the group's company while detail rows exist asks for confirmation. The rows
        /// were chosen in NewDetail_Click with the old company as filter. On yes, every row is
        /// marked as deleted and ListDetail is cleared; on no, the change is cancelled. Changes
        /// made while focus moves or while the source refreshes pass through without asking.
        /// </summary>
        private void CmbEmpresas_EditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (IsChangingFocus || IsRefreshingSource) return;

                    if (ListDetail.Any())
                    {
                        if (MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Properties.Labels.MtoGrupoReglasPromociones_ChangeEmpresaConfirmation, wait))
                        {
                            // ToList takes a snapshot before MarkAsDeleted runs on each row; the
                            // clear follows.
                            ListDetail.ToList().ForEach(x => x.MarkAsDeleted());
                            ListDetail.Clear();
                        }
                        else
                        {
                            e.IsCancel = true;
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Any cell edit in the detail grid flags the screen as modified through
                // SetModified.
                this.DetailGrid.SetModified(e, this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        // TEST GRID EVENTS

        #region TEST GRID

        private void bNewFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Opens a simulation window for the current group; its Invoice is added as a
                    // new test row whatever ShowPopup returns.
                    SimulacionFacturas2 win = new SimulacionFacturas2(this.App, wait, Actual);
                    win.ShowPopup(this.ContainerWindow, wait);

                    FacturasTest.Add(new MtoReglasPromociones.TestFacturaPromo()
                    {
                        Factura = win.Invoice
                    });
                    // FacturasTest is a List<T> and raises no change events itself, so bindings
                    // are notified explicitly and the grid is refreshed.
                    RaisePropertyChanged(this, x => x.FacturasTest);

                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bAddFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    // Single-select invoice window; DoViewOnSelect is turned off before the window
                    // is shown.
                    FacturaSelection win = SingletonEntitySelectionWindow<Factura, FacturaSelection>.GetSingle(App, wait);
                    win.DoViewOnSelect = false;

                    if (win.ShowPopup(this.ContainerWindow, wait))
                    {
                        // The chosen invoice is loaded again by ID, and the related properties
                        // listed below are loaded onto it.
                        Factura f = Facade.GetEmptyObjectByID<Factura>(win.SelectedItem.ID, this._QueryHelper);

                        Facade.LoadPropertiesIfNull(f, this._QueryHelper, x => x.TipoDocumento, x => x.Moneda, x => x.Sucursal.POSs, x => x.Sucursal.Direccion,
                                                                  x => x.Vendedor.Empleado, x => x.Cajero.Empleado, x => x.ListaPrecio.Moneda,
                                                                  x => x.Cliente.CuentasSistExterno[0].SistemaExterno);

                        // Cargar direciones si es un cliente retail                    
                        if (f.Cliente is ClienteRetail)
                            Facade.LoadPropertiesIfNull(f.Cliente as ClienteRetail, this._QueryHelper,
                                x => x.Direcciones);

                        // Cargar repository de stk del test
                        Facade.LoadPropertiesForced(f, this._QueryHelper,
                            x => x.Lineas[0].SKUEmpresa.CodigosBarras,           
                            x => x.Lineas[0].SKUEmpresa.SKU.Producto,
                            x => x.Lineas[0].SKUEmpresa.SKU.Talle,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Impuesto,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.Temporada,
                            x => x.Lineas[0].SKUEmpresa.SKU.Valores,
                            x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.ValoresCategoria);

                        try
                        {
                            // Runs after the loads above; any exception it throws is caught and
                            // the invoice is still added.
                            Facade.LoadClienteSistemasExternosProperties(f);
                        }
                        catch// Como hay constraints de que las anteriores deben existir para q las sucesivas no tiren null/object ref exc
                        {
                        }

                        FacturasTest.Add(new MtoReglasPromociones.TestFacturaPromo()
                        {
                            Factura = f
                        });
                    }

                    // Results of every test invoice are reset, not only the new one's, and this
                    // also happens when the selection window was cancelled.
                    FacturasTest.ForEach(x => {
                        x.Mensaje = "";
                        x.Factura.DescuentoPromoReglas = 0;
                        x.Factura.Lineas.ToList().ForEach(l => l.DescuentoPromoReglas = 0);
                    });
                    RaisePropertyChanged(this, x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemoveFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Removes the focused test invoice from the grid and from FacturasTest, then
                // announces the change.
                this.RemoveFromGrid(GridTest, FacturasTest, false);
                RaisePropertyChanged(this, x => x.FacturasTest);
                GridTest.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bEditFacturaTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    // Nothing happens without a focused test row.
                    MtoReglasPromociones.TestFacturaPromo test = GridTest.GetFocusedRow() as MtoReglasPromociones.TestFacturaPromo;
                    if (test == null) return;

                    // Only simulated invoices that have never been saved can be edited; saved ones
                    // get an error message.
                    if (!test.Factura.IsNewEntity())
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.MtoReglasPromociones_EditFactura_OnlySimulacion, wait);
                        return;
                    }

                    SimulacionFacturas2 win = new SimulacionFacturas2(this.App, wait, Actual, test.Factura);
                    win.ShowPopup(this.ContainerWindow, wait);

                    // Actualizar promocione aplicadas en la factura editada (Pasando previamente la factura editada al grupo de promociones)
                    int index = FacturasTest.IndexOf(test);
                    // The row's invoice is replaced by the one the simulation window returns.
                    test.Factura = win.Invoice;
                    RaisePropertyChanged(this, x => x.FacturasTest);
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Runs the current group's rules on every test invoice and writes the results back into
        /// the row. ShowMessage copies the promotion's MensajePantalla, Descuento sets the
        /// invoice-level discount, and PrecioFijo sets the discount of the line whose
        /// InvoiceArticleID matches. Each action overwrites its target, so with several Descuento
        /// actions the last one wins. An exception on one invoice becomes that row's Mensaje and
        /// the loop moves on.
        /// </summary>
        private void bExecTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    foreach (var test in FacturasTest)
                    {
                        try
                        {
                            // Business variables effective at the current time are fetched again
                            // for each invoice.
                            List<VariableNegocio> variables = Facade.GetEffectiveVariablesNegocio(DateTime.Now, this._QueryHelper);
                            // Rules are run against Actual, the group entity, not against the
                            // unsaved ListDetail.
                            List<PromoAction> actions = SimulacionFacturas2.EjecutarPromocionesComisiones(Facade,  test.Factura, Actual, true, PrincipalBase.AllCategoriasProducto, variables);
                            if (actions != null)
                            {
                                foreach (PromoAction action in actions)
                                {
                                    if (action.ShowMessage)
                                    {
                                        // First throws when PromoID matches no member of the
                                        // group; the inner catch then turns that exception's
                                        // message into Mensaje.
                                        PromocionEnGrupo promo = Actual.PromocionesEnGrupo.Where(x => x.IDPromocion == action.PromoID).First();
                                        test.Mensaje = promo.Promocion.MensajePantalla;
                                    }

                                    if (action.Action == PromoActionsEnum.Descuento)
                                        test.Factura.DescuentoPromoReglas = (double)action.Discount;
                                    else if (action.Action == PromoActionsEnum.PrecioFijo)
                                    {
                                        // When no line matches, FirstOrDefault returns null and
                                        // the action is ignored.
                                        FacturaLinea linea = test.Factura.Lineas.Where(x => x.InvoiceArticleID == action.InvoiceArticleID).FirstOrDefault();
                                        if (linea != null)
                                            linea.DescuentoPromoReglas = (double)action.Discount;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            test.Mensaje = ex.Message;
                        }
                    }
                    // Refreshed once, after every invoice has been processed.
                    GridTest.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion TEST GRID

        #endregion Events

        #region Private methods
        /// <summary>
        /// Builds every button, wires its handler and lays out two bars: one for detail rows and
        /// one for test invoices. Links refer to buttons by Name, and bars find their container
        /// through DockInfo.ContainerName, so those strings must match.
        /// </summary>
        private void CreateDetailBarManagerItemsAndBars()
        {
            if (DetailBarManager != null)
            {
                // Returns when buttons already exist, so repeated calls from Controls_Initialized
                // do nothing.
                if (DetailBarManager.Items.Any()) return;

                // These names must match the ContainerName values in the two BarDockInfo objects
                // below.
                ListBarDetail.Name = "ListBarDetail";
                ListBarDetailTest.Name = "ListBarDetailTest";

                DetailBarManager.Bars.Clear();
                DetailBarManager.Items.Clear();

                // New and Delete start disabled; UpdateControls enables them according to state
                // and focus.
                BarButtonItem bNewDetail = new BarButtonItem()
                {
                    Name = "bNewDetail",
                    Style = (Style)Application.Current.Resources["BarBtnNew"],
                    IsEnabled = false
                };

                BarButtonItem bRemoveDetail = new BarButtonItem()
                {
                    Name = "bRemoveDetail",
                    Style = (Style)Application.Current.Resources["BarBtnDelete"],
                    IsEnabled = false
                };

                // Bound to the grid view's MovePrevRow and MoveNextRow commands, with
                // DetailGrid.View as the command target.
                BarButtonItem bUpDetail = new BarButtonItem() { 
                    Name = "bUpDetail",
                    Style = (Style)Application.Current.Resources["BarBtnMoveUp"],
                    Command = GridCommands.MovePrevRow,
                    CommandTarget = DetailGrid.View
                };

                BarButtonItem bDownDetail = new BarButtonItem() { 
                    Name = "bDownDetail",
                    Style = (Style)Application.Current.Resources["BarBtnMoveDown"],
                    Command = GridCommands.MoveNextRow,
                    CommandTarget = DetailGrid.View
                };

                // Disabled until a detail row gains focus; DoCancel disables it again. DoCancel
                // and the focus handler find it by the name "bPromoRulePopup".
                BarButtonItem bPromoRulePopup = new BarButtonItem()
                {
                    Name = "bPromoRulePopup",
                    Style = (Style)Application.Current.Resources["BarBtnEdit"],
                    IsEnabled = false                    
                };

                #region TEST GRID
                BarButtonItem bAddTest = new BarButtonItem()
                {
                    Name = "bAddTest",
                    Style = (Style)Application.Current.Resources["BarBtnNew"],
                    Content = Properties.Labels.MtoReglasPromociones_AddFacturaExistente,
                };

                BarButtonItem bNewTest = new BarButtonItem()
                {
                    Name = "bNewTest",
                    Style = (Style)Application.Current.Resources["BarBtnNew"],
                    Content = Properties.Labels.MtoReglasPromociones_NewSimulacionFactura,
                };

                BarButtonItem bEditTest = new BarButtonItem()
                {
                    Name = "bEditTest",
                    Style = (Style)Application.Current.Resources["BarBtnEdit"],
                };

                BarButtonItem bRemoveTest = new BarButtonItem()
                {
                    Name = "bRemoveTest",
                    Style = (Style)Application.Current.Resources["BarBtnDelete"],
                };

                // Has text but no style; its link is aligned to the far end of the test bar.
                BarButtonItem bExecTest = new BarButtonItem()
                {
                    Name = "bExecTest",
                    Content = Properties.Labels.MtoGrupoReglasPromociones_EjecutarGrupoReglas
                };
                #endregion TEST GRID

                // Handlers are attached in code because these buttons are created in code.
                bNewDetail.ItemClick += new ItemClickEventHandler(NewDetail_Click);
                bRemoveDetail.ItemClick += new ItemClickEventHandler(DeleteDetail_Click);
                bPromoRulePopup.ItemClick += new ItemClickEventHandler(PromoRulePopup_Click);

                #region TEST GRID
                bAddTest.ItemClick += new ItemClickEventHandler(bAddFacturaTest_ItemClick);
                bNewTest.ItemClick += new ItemClickEventHandler(bNewFacturaTest_ItemClick);
                bEditTest.ItemClick += new ItemClickEventHandler(bEditFacturaTest_ItemClick);
                bRemoveTest.ItemClick += new ItemClickEventHandler(bRemoveFacturaTest_ItemClick);
                bExecTest.ItemClick += new ItemClickEventHandler(bExecTest_ItemClick);
                #endregion TEST GRID

                DetailBarManager.Items.Add(bNewDetail);
                DetailBarManager.Items.Add(bRemoveDetail);
                DetailBarManager.Items.Add(bUpDetail);
                DetailBarManager.Items.Add(bDownDetail);
                DetailBarManager.Items.Add(bPromoRulePopup);

                #region TEST GRID
                DetailBarManager.Items.Add(bAddTest);
                DetailBarManager.Items.Add(bNewTest);
                DetailBarManager.Items.Add(bEditTest);
                DetailBarManager.Items.Add(bRemoveTest);
                DetailBarManager.Items.Add(bExecTest);
                #endregion TEST GRID

                // Kept in fields so UpdateControls can enable and disable them later.
                this.BtnBarNewDetail = bNewDetail;
                this.BtnBarDeleteDetail = bRemoveDetail;
             
                // Definición de Bars

                #region Detalle de promociones

                Bar barDetails = new Bar
                {
                    Caption = Properties.Labels.OptionsBarCaption,
                    UseWholeRow = DefaultBoolean.True,
                    AllowQuickCustomization = DefaultBoolean.False,
                    ShowDragWidget = false,
                    GlyphSize = GlyphSize.Small,
                    DockInfo = new BarDockInfo() { ContainerName = "ListBarDetail" },
                    ItemLinks =
                    {
                        new BarButtonItemLink() { BarItemName = bNewDetail.Name },
                        new BarButtonItemLink() { BarItemName = bRemoveDetail.Name },
                        new BarItemLinkSeparator(),
                        new BarButtonItemLink() { BarItemName = bUpDetail.Name },
                        new BarButtonItemLink() { BarItemName = bDownDetail.Name },
                        new BarItemLinkSeparator(),
                        new BarButtonItemLink() { BarItemName = bPromoRulePopup.Name },
                    }
                };

                #endregion Detalle de promociones
                #region TEST GRID

                // The test bar shows text and glyph for the add and new buttons, and aligns the
                // run button to the far end.
                Bar barTest = new Bar
                {
                    Caption = Properties.Labels.OptionsBarCaption,
                    UseWholeRow = DefaultBoolean.True,
                    AllowQuickCustomization = DefaultBoolean.False,
                    ShowDragWidget = false,
                    GlyphSize = GlyphSize.Small,
                    DockInfo = new BarDockInfo() { ContainerName = "ListBarDetailTest" },
                    ItemLinks =
                    {
                        new BarButtonItemLink() { BarItemName = bAddTest.Name, BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph},
                        new BarButtonItemLink() { BarItemName = bNewTest.Name, BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph},
                        new BarButtonItemLink() { BarItemName = bEditTest.Name },
                        new BarButtonItemLink() { BarItemName = bRemoveTest.Name },                        
                        new BarButtonItemLink() { BarItemName = bExecTest.Name, Alignment = BarItemAlignment.Far },
                    }
                };

                #endregion TEST GRID

                // The bars are added only after every item exists in DetailBarManager.Items, which
                // is where their links are looked up by name.
                DetailBarManager.Bars.Add(barDetails);
                DetailBarManager.Bars.Add(barTest);

            }
        }
        
        /// <summary>
        /// Swaps the focused row's Orden with the row at Orden + i. Example: with rows 1, 2 and 3
        /// and focus on 2, i = -1 gives newOrden 1, so the focused row becomes 1 and the other
        /// becomes 2. Moves past 1 or past Count do nothing. Afterwards, every row that shares its
        /// Orden with another gets max + 1; for example 1, 2, 2 becomes 1, 3, 4, because the max is
        /// computed again for each row.
        /// </summary>
        private void MoveListaPrecioOrden(int i)
        {
            if (ListDetail.Count <= 1) return;

            // Assumes a focused row exists; without one the next line throws
            // NullReferenceException.
            PromocionEnGrupo focused = (PromocionEnGrupo)DetailGrid.GetFocusedRow();
            int newOrden = focused.Orden + i;

            if (newOrden > 0 && newOrden <= ListDetail.Count)
            {
                int focusedIndex = DetailGrid.View.FocusedRowHandle;
                PromocionEnGrupo other = ListDetail.Where(x => x.Orden == newOrden).FirstOrDefault();
                if (other != null)
                {
                    focused.Orden += i;
                    other.Orden -= i;

                    DetailGrid.RefreshData();
                    // Focus moves by i handles, so it stays on the moved row when the grid lists
                    // rows in Orden order.
                    DetailGrid.View.FocusedRowHandle = focusedIndex + i;
                    IsModified = true;
                }
            }

            // To resolve Orden integrity
            List<IGrouping<int, PromocionEnGrupo>> group = ListDetail.GroupBy(x => x.Orden).Where(x => x.Count() > 1).ToList();
            foreach (var g in group)
            {
                foreach (var gg in g)
                {
                    gg.Orden = ListDetail.Max(x => x.Orden) + 1;
                }
            }
        }

        /// <summary>
        /// After a swap, removes relations that break the order rule. The focused row drops the
        /// first row it disables that now has a lower Orden. Any other row that disables the
        /// focused row, which now has a lower Orden than it, drops it. Example: A (1) disables B
        /// (2); B moves up, so A becomes 2 and B becomes 1, and A's list loses B.
        /// </summary>
        private void RemoveRelationshipsAfterOrderChange()
        {
            PromocionEnGrupo focused = (PromocionEnGrupo)DetailGrid.GetFocusedRow();

            foreach (PromocionEnGrupo promo in ListDetail)
            {
                if (promo == focused)
                {
                    // Quitar la primera promo deshabilitada que haya quedado con orden menor
                    PromocionEnGrupo promoOrdenMenor = null;
                    if (focused.PromocionesDeshabilitaAux != null)
                    {
                        foreach (PromocionEnGrupo deshabilitada in focused.PromocionesDeshabilitaAux as IList)
                        {
                            if (deshabilitada.Orden < focused.Orden)
                            {
                                promoOrdenMenor = deshabilitada;
                                break;
                            }
                        }
                    }

                    if (promoOrdenMenor != null)
                        (focused.PromocionesDeshabilitaAux as IList).Remove(promoOrdenMenor);
                }
                else
                {
                    IList promosDeshabilitaList = (promo.PromocionesDeshabilitaAux as IList);
                    // The test is strict here (<), whereas DoSave rejects equal Orden as well.
                    if (promosDeshabilitaList != null && promosDeshabilitaList.Contains(focused) && focused.Orden < promo.Orden)
                        promosDeshabilitaList.Remove(focused);
                }
            }

            DetailGrid.RefreshData();
        }

        /// <summary>
        /// Walks the Aux disabling lists depth first, recording IDPromocionEnGrupo in the shared
        /// visited list, and returns true as soon as an ID is seen twice. Visited is never trimmed
        /// when a branch returns, so reaching the same promotion by two different paths also
        /// returns true.
        /// </summary>
        private bool HayCircularidadEnDeshabilitacion(IEnumerable<PromocionEnGrupo> list, List<long> visited)
        {
            
            foreach (PromocionEnGrupo promoInList in list)
            {
                if (visited.Contains(promoInList.IDPromocionEnGrupo))
                    return true;

                visited.Add(promoInList.IDPromocionEnGrupo);

                IList promosDeshabilitaList = (promoInList.PromocionesDeshabilitaAux as IList);
                bool result = false;

                if (promosDeshabilitaList != null)
                    result = HayCircularidadEnDeshabilitacion(promosDeshabilitaList.Cast<PromocionEnGrupo>(), visited);

                if (result)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks one step ahead: it returns true when a row appears in the disabling list of a row
        /// that it disables itself. Example: A disables B and B disables A gives true. Rows whose
        /// ID is already in visited are skipped.
        /// </summary>
        private bool HayCircularidad()
        {
            List<long> visited = new List<long>();

            foreach (PromocionEnGrupo promo in ListDetail)
            {
                if (!visited.Contains(promo.ID))
                {
                    visited.Add(promo.ID);

                    IList promosDeshabilitaList = (promo.PromocionesDeshabilitaAux as IList);
                    if (promosDeshabilitaList == null)
                        continue;

                    foreach (PromocionEnGrupo otherPromo in promosDeshabilitaList)
                    {
                        if (otherPromo.PromocionesDeshabilitaAux != null)
                        {
                            // IList.Contains uses the elements' equality to find promo in the
                            // other row's list.
                            if ((otherPromo.PromocionesDeshabilitaAux as IList).Contains(promo))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion Private methods
    }
}
