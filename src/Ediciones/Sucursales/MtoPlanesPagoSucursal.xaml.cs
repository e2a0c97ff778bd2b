/*
 * A maintenance screen for choosing which card payment plans and financial promotions are enabled
 * for a branch or a branch group. The constructor builds a three-level tree of TarjetaPlan nodes
 * (card, plan, promotion) and a combo list of groups and branches; when the session has a branch,
 * the screen is locked to it. Each node gets its CheckEdit when that box loads, and the check
 * handlers spread checks between levels. Saving gathers the checked plans and promotions for the
 * selected branch or group. UpdatePlanes then rebuilds the grid rows from the loaded branches, and
 * removing a row edits that branch's collections and saves it.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BeldeVik.Ediciones.Sucursales
{
    public partial class MtoPlanesPagoSucursal : CasoUso
    {
        /// <summary>
        /// Root nodes of the tree, one per credit card, each holding its plan and promotion nodes.
        /// </summary>
        private List<TarjetaPlan> _listTarjetaPlan;
        /// <summary>
        /// Branches whose plans and promotions fill the grid; narrowed to the session branch when
        /// there is one.
        /// </summary>
        private List<Sucursal> _sucursales;

        /// <summary>
        /// Grid rows, cleared and refilled by UpdatePlanes.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SucursalPlan> ListSucursalPlan { get; set; }
        /// <summary>
        /// Selected combo entry; an entry with no Sucursal stands for a whole group, and saving
        /// then targets the group.
        /// </summary>
        public MtoPlanesPagoSucursalGrupoItem SucursalGrupoActual { get; set; }

        /// <summary>
        /// Inicializar el objeto interno Facade, para poder usarlo en el resto del objeto.
        /// Es una Propiedad por la interface
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;

        public MtoPlanesPagoSucursal(IIPointApp app) : base(app)
        {
            // Every later call goes through this cast, so any other facade type is rejected here.
            if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            // Set before InitializeComponent; the property raises no change notification, so
            // bindings made there must find the collection already set.
            ListSucursalPlan = new System.Collections.ObjectModel.ObservableCollection<SucursalPlan>();

            InitializeComponent();

            var bancos = Facade.GetAllEmptyObject<Banco>(_QueryHelper, true);
            // Cards are loaded with their PlanesPagos, which the TarjetaPlan constructors walk to
            // build the tree.
            var tarjetasCredito = Facade.GetAllObject<TarjetaCredito>(_QueryHelper, true, t => t.PlanesPagos);
            Facade.GetPromocionesFinancierasTarjeta(null, false, _QueryHelper);

            _listTarjetaPlan = tarjetasCredito.Select(t => new TarjetaPlan(t)).ToList();
            Tree.ItemsSource = _listTarjetaPlan;

            _sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, s => s.GruposSucursales);
            var todos = new List<MtoPlanesPagoSucursalGrupoItem>();
            foreach (var s in _sucursales)
            {
                if (s.GruposSucursales.Any())
                {
                    foreach (var grupo in s.GruposSucursales)
                    {
                        // A group entry (Sucursal null) is added only the first time the group
                        // appears, and is followed by one entry per member branch. Example: A in
                        // G1, B in G1 and G2, C in no group gives G1, A, B, G2, B, C.
                        if (!todos.Any(x => x.Grupo != null && x.Grupo.ID == grupo.ID)) todos.Add(new MtoPlanesPagoSucursalGrupoItem { Grupo = grupo, Sucursal = null });
                        todos.Add(new MtoPlanesPagoSucursalGrupoItem { Grupo = grupo, Sucursal = s });
                    }
                }
                else
                {
                    // Branches without groups get a single entry with Grupo null.
                    todos.Add(new MtoPlanesPagoSucursalGrupoItem { Grupo = null, Sucursal = s });
                }
            }
            CmbSucursales.ItemsSource = todos;

            if (app.SessionManager.Sucursal != null)
            {
                // First throws if the session branch is not among the loaded branches.
                var _SucursalActual = _sucursales.Where(x => x.IDSucursal == app.SessionManager.Sucursal.ID).First();
                // From here on UpdatePlanes lists only this branch's plans.
                _sucursales = new List<Sucursal>() { _SucursalActual };
                CmbSucursales.IsEnabled = false;
                // Picks this branch's first combo entry, so when the branch belongs to several
                // groups, the entry under the first group is used.
                SucursalGrupoActual = todos.Where(x => x.Sucursal != null && x.Sucursal.ID == _SucursalActual.ID).FirstOrDefault();
                RaisePropertyChanged(this, x => x.SucursalGrupoActual);
            }
            
            UpdatePlanes();
            ScrViewTree.ScrollToEnd();
            ScrViewTree.ScrollToHome();
        }

        protected override Visual ModificationControlContainer => null;

        public override FrameworkElement ContentTitleElement => ContentTitle;

        /// <summary>
        /// Checking a card node checks all its plan nodes. Checking a promotion node checks its
        /// parent plan. Checking a plan node affects no other node.
        /// </summary>
        private void Plan_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var tr = (sender as CheckEdit).Tag as TarjetaPlan;
                    if (tr.SelectChildrenOnSelection)
                    {
                        // Chk stays null until a node's check box has loaded.
                        foreach (var plan in tr.Hijos) plan.Chk.IsChecked = true;
                    }
                    if (tr.SelectParentOnSelection)
                        tr.Parent.Chk.IsChecked = true;

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Unchecking any node unchecks all its direct children; promotion nodes have none.
        /// </summary>
        private void Plan_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var tr = (sender as CheckEdit).Tag as TarjetaPlan;
                    foreach (var plan in tr.Hijos) plan.Chk.IsChecked = false;

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void NewPlan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is saved until a branch or group is selected.
                if (SucursalGrupoActual == null) return;
                using (WaitCursor())
                {
                    var plans = new List<PlanPagos>();
                    var promocionesIDs = new List<EntityID<PromocionFinanciera>>();
                    // Only plan and promotion nodes are collected; the checked state of a card
                    // node itself is ignored.
                    foreach (var item in _listTarjetaPlan)
                    {
                        foreach (var subitem in item.Hijos)
                        {
                            if (subitem.Chk.IsChecked == true) plans.Add(subitem.Plan);
                            foreach (var itemsubitem in subitem.Hijos)
                            {
                                if (itemsubitem.Chk.IsChecked == true) promocionesIDs.Add(itemsubitem.Promocion.GetEntityID());
                            }
                        }
                    }

                    Sucursal sucursal = null;
                    GrupoSucursales grupo = null;
                    // Exactly one of sucursal and grupo is set: the group when the entry has no
                    // branch, otherwise the branch.
                    if (SucursalGrupoActual.Sucursal == null) grupo = SucursalGrupoActual.Grupo;
                    else sucursal = SucursalGrupoActual.Sucursal;

                    Facade.SaveSucursalPlanPagos(sucursal, grupo, plans);
                    Facade.SaveSucursalPromociones(new List<EntityID<Sucursal>> { sucursal.GetEntityID() }, new List<EntityID<GrupoSucursales>> { grupo.GetEntityID() }, promocionesIDs);

                    UpdatePlanes();
                    // Without a session branch the selection is cleared after saving, so the next
                    // save needs a fresh choice; with one, the locked selection stays.
                    if (App.SessionManager.Sucursal == null)
                    {
                        SucursalGrupoActual = null;
                        RaisePropertyChanged(this, x => x.SucursalGrupoActual);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Clears the checks on all three levels of the tree.
        /// </summary>
        private void Clean_Click(object sender, RoutedEventArgs e)
        {
            foreach (var plan in _listTarjetaPlan)
            {
                plan.Chk.IsChecked = false;
                foreach (var item in plan.Hijos)
                {
                    item.Chk.IsChecked = false;
                    foreach (var subitem in item.Hijos)
                        subitem.Chk.IsChecked = false;
                }
            }
        }

        private void bRemovePlan_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var toRemove = GrdPlanes.GetFocusedRow() as SucursalPlan;
                    if (toRemove == null) return;

                    // A plain plan row cannot be removed while the branch has a promotion on that
                    // plan with IsVigenteAFuturo; the BusinessException goes to the catch below
                    // and is shown to the user.
                    if (toRemove.Promocion == null)
                    {
                        if (toRemove.Sucursal.PromocionesFinancieras.Where(x => x.IDPlanPagos == toRemove.Plan.ID && x.IsVigenteAFuturo).Any())
                            throw new BusinessException(Labels.MtoPlanesPagoSucursal_RemovePlanWithPromocion);
                    }

                    var c = this.RemoveFromGrid(GrdPlanes, ListSucursalPlan, false);
                    if (c != null)
                    {
                        // Tracking is started on the branch before its collection is edited; then
                        // the whole branch is saved.
                        c.Sucursal.StartTracking();
                        // A promotion row removes only the promotion. Other rows remove the plan
                        // from the branch.
                        if (c.Promocion != null)
                        {
                            c.Sucursal.PromocionesFinancieras.Remove(c.Promocion);
                        }
                        else
                        {
                            c.Sucursal.PlanesPagos.Remove(c.Plan);
                        }
                        Facade.SaveSucursal(c.Sucursal);
                        IsModified = false;
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TreeCheckEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadTarjetaPlan(sender as CheckEdit);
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
                // Remove is enabled only while a SucursalPlan row has the focus.
                bRemovePlan.IsEnabled = GrdPlanes.GetFocusedItem<SucursalPlan>() != null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GrdPlanes_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                // Fills the unbound Tipo column. Promotion rows get the promotion label. Plans
                // with MostrarComoPromo get the plan-promotion label, and all other plans get the
                // plain plan label.
                if (e.IsGetData && e.Column.FieldName == "Tipo")
                {
                    // ListSourceRowIndex indexes the source list, so the lookup does not depend on
                    // the grid's sort or filter.
                    var spItem = ((sender as GridControl).ItemsSource as System.Collections.IList)[e.ListSourceRowIndex] as SucursalPlan;
                    if (spItem.Promocion != null) e.Value = Labels.MtoPlanesPagoSucursal_Tipo_Promocion;
                    else if (spItem.Plan.MostrarComoPromo) e.Value = Labels.MtoPlanesPagoSucursal_Tipo_PlanPromocion;
                    else e.Value = Labels.MtoPlanesPagoSucursal_Tipo_PlanPagos;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Rebuilds the grid from the Sucursal objects held in _sucursales, giving one row per plan
        /// and one per promotion, each tied to its branch.
        /// </summary>
        private void UpdatePlanes()
        {
            ListSucursalPlan.Clear();
            var resultado = Facade.GetPlanesYPromosHabilitadasSucursal((App.SessionManager.Sucursal == null) ? null : IPoint.Entities.IDsHelper.GetEntityID<Sucursal>(App.SessionManager.Sucursal), true, _QueryHelper);
            // Planes habilitados en la/las sucursal(es)
            foreach (var s in _sucursales)
            {
                foreach (var p in s.PlanesPagos)
                {
                    // With no session company every plan is listed; otherwise only that company's
                    // plans are.
                    if (App.SessionManager.Empresa == null || App.SessionManager.Empresa.ID == p.IDEmpresa)
                        ListSucursalPlan.Add(new SucursalPlan(s, p));
                }
                foreach (var pf in s.PromocionesFinancieras)
                {
                    // Promotions are filtered by the company of the plan they belong to.
                    if (App.SessionManager.Empresa == null || App.SessionManager.Empresa.ID == pf.PlanPagos.IDEmpresa)
                        ListSucursalPlan.Add(new SucursalPlan(s, pf.PlanPagos, pf));
                }
            }
        }

        /// <summary>
        /// Links a node to its check box only the first time; later Loaded events for the same node
        /// keep the first CheckEdit.
        /// </summary>
        private void LoadTarjetaPlan(CheckEdit checkEdt)
        {
            try
            {
                var tarjeta = checkEdt.Tag as TarjetaPlan;
                if (tarjeta.Chk != null) return;
                tarjeta.Chk = checkEdt;
                
                // This tests all of the card's plans, not the company-filtered Hijos, so a card
                // whose plans all belong to another company still shows a box.
                if (tarjeta.Tarjeta != null && tarjeta.Tarjeta.PlanesPagos.Count == 0)
                    checkEdt.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }

    /// <summary>
    /// One grid row: a branch with an enabled plan, or, when Promocion is set, a promotion on that
    /// plan.
    /// </summary>
    public class SucursalPlan
    {
        public Sucursal Sucursal { get; set; }
        public PlanPagos Plan { get; set; }
        public PromocionFinanciera Promocion { get; set; }
        /// <summary>
        /// Plain plan rows always count as current; promotion rows use the promotion's own flag.
        /// </summary>
        public bool IsVigente
        {
            get
            {
                if (Promocion != null) return Promocion.IsVigente;
                return true;
            }
        }
        /// <summary>
        /// A promotion's rate takes precedence over its plan's rate.
        /// </summary>
        public double InteresPagaCliente
        {
            get
            {
                if (Promocion != null) return Promocion.InteresPagaCliente;
                return Plan.InteresPagaCliente;
            }
        }
        public SucursalPlan(Sucursal sucursal, PlanPagos plan, PromocionFinanciera promocion = null)
        {
            Sucursal = sucursal;
            Plan = plan;
            Promocion = promocion;
        }

        public string Nombre
        {
            get
            {
                if (Promocion != null) return Promocion.Nombre;
                return Plan.Nombre;
            }
        }
    }

    /// <summary>
    /// One tree node. The constructor used decides its level: card, plan or promotion.
    /// </summary>
    public class TarjetaPlan
    {
        public TarjetaCredito Tarjeta { get; private set; }
        public PlanPagos Plan { get; private set; }
        public PromocionFinanciera Promocion { get; private set; }
        public List<TarjetaPlan> Hijos { get; private set; }
        public TarjetaPlan Parent { get; private set; }
        public bool SelectChildrenOnSelection { get; private set; }
        public bool SelectParentOnSelection { get; private set; }
        /// <summary>
        /// Assigned by LoadTarjetaPlan when the node's check box loads, and read by the check
        /// handlers.
        /// </summary>
        public CheckEdit Chk { get; set; }

        public string Nombre
        {
            get
            {
                if (Promocion != null) return Promocion.ToString();
                if (Plan == null) return Tarjeta.Nombre;
                // Example: a 6-installment plan named Visa6 shows the plural label formatted with
                // 6, followed by " - Visa6".
                if (Plan.Cuotas == 1) return Labels.MtoPlanesPagoSucursal_Cuotas_Singular + " - " + Plan.Nombre;
                return string.Format(Labels.MtoPlanesPagoSucursal_Cuotas_Plural, Plan.Cuotas) + " - " + Plan.Nombre;
            }
        }

        public TarjetaPlan(TarjetaCredito tarjeta)
        {
            SelectChildrenOnSelection = true;
            SelectParentOnSelection = false;
            Tarjeta = tarjeta;
            // When no company is set in the session, IdOrMenos1IfNull gives -1 here and the filter
            // below keeps every plan.
            var idEmpresa = SessionManager.GetInstance().Empresa.IdOrMenos1IfNull();
            // Plan nodes are ordered by installment count.
            Hijos = Tarjeta.PlanesPagos.Where(plan => idEmpresa == -1 || plan.IDEmpresa == idEmpresa)
                                       .OrderBy(plan => plan.Cuotas)
                                       .Select(plan => new TarjetaPlan(plan, this))
                                       .ToList();
        }
        public TarjetaPlan(PlanPagos plan, TarjetaPlan parent)
        {
            SelectChildrenOnSelection = false;
            SelectParentOnSelection = false;
            Plan = plan;
            Tarjeta = plan.TarjetaCredito;
            Parent = parent;
            // Only promotions with IsVigenteAFuturo become children, so expired ones cannot be
            // picked.
            Hijos = new List<TarjetaPlan>(plan.PromocionesFinancieras
                                                .Where(promo => promo.IsVigenteAFuturo)
                                                .Select(promo =>  new TarjetaPlan(promo, this)));
        }
        public TarjetaPlan(PromocionFinanciera promo, TarjetaPlan parent)
        {
            SelectChildrenOnSelection = false;
            SelectParentOnSelection = true;
            Promocion = promo;
            Plan = promo.PlanPagos;
            Tarjeta = promo.PlanPagos.TarjetaCredito;
            Parent = parent;
            // Promotion nodes are leaves.
            Hijos = new List<TarjetaPlan>() { };
        }
    }

    public class MtoPlanesPagoSucursalGrupoItem
    {
        public GrupoSucursales Grupo { get; set; }
        public Sucursal Sucursal { get; set; }
        /// <summary>
        /// The combo shows the branch name, or the group name for a group entry.
        /// </summary>
        public override string ToString()
        {
            if (Sucursal != null) return Sucursal.Nombre;
            return Grupo.Nombre;
        }
    }
}
