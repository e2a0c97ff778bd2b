/*
 * Builds a wizard dialog that creates financial promotions for chosen credit card payment plans
 * and can attach them to branches or branch groups. The constructor loads the banks, every credit
 * card with its payment plans, and the session company's branches and groups. Edit handlers keep
 * related percentage fields in step on the bound properties. DoSave checks the interest split and
 * the plan selection, decides where the discount applies, and has the facade create the
 * promotions. It then links the promotions to the selected branches and groups and closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Ediciones.Sucursales;
using BeldeVik.Properties;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for ConfigPromoFinancieras.xaml
    /// </summary>
    public partial class ConfigPromoFinancieras : CasoUso
    {
        /// <summary>
        /// Card-level wrappers sorted by name; the grid shows their Hijos rows rather than these
        /// items.
        /// </summary>
        private List<TarjetaPlan> _listTarjetaPlan;
        
        /// <summary>
        /// Casts the base facade with `as`; every call in this class relies on it being a
        /// ServerFacade.
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;

        public List<Banco> Bancos { get; set; }
        public EntityID<TarjetaCredito> Tarjeta { get; set; }
        public string Nombre { get; set; }
        public Banco Banco { get; set; }
        /// <summary>
        /// Bank, company and client shares of the interest; DoSave requires them to total 100 once
        /// any of them is set.
        /// </summary>
        public double? PorcentajeInteresAbsorcionBanco { get; set; }
        public double? PorcentajeInteresAbsorcionEmpresa { get; set; }
        public double? PorcentajeInteresAbsorcionCliente { get; set; }
        public int? DiasParaCobro { get; set; }
        /// <summary>
        /// This field and PorcentajeAbosrcionPromoBanco are kept complementary (summing to 100) by
        /// their two edit handlers.
        /// </summary>
        public double? PorcentajeAbosrcionPromo { get; set; }
        public double? PorcentajeAbosrcionPromoBanco { get; set; }
        public double? DescuentoEnFactura { get; set; }
        public double? DescuentoEstadoCuenta { get; set; }
        /// <summary>
        /// Single discount the user enters; DoSave copies it into DescuentoEnFactura or
        /// DescuentoEstadoCuenta according to the radio list.
        /// </summary>
        public double? Descuento { get; set; }
        
        /// <summary>
        /// Item list for ListDisponible; only the days selected there are sent when saving.
        /// </summary>
        public List<DayOfWeek> DiasDisponible { get; set; }
        public DateTime VigenciaDesde { get; set; }
        public DateTime? VigenciaHasta { get; set; }

        /// <summary>
        /// Kept as text and parsed in DoSave, where a blank or whitespace value becomes a null
        /// bound.
        /// </summary>
        public string ImporteDesde { get; set; }
        public string ImporteHasta { get; set; }
        
        public decimal? TopeReintegro { get; set; }


        public List<Sucursal> Sucursales { get; set; }
        public List<GrupoSucursales> GrupoSucursales { get; set; }

        /// <summary>
        /// VigenciaDesde defaults to the current time and all seven days start selected.
        /// </summary>
        public ConfigPromoFinancieras(IIPointApp app, EntityID<TarjetaCredito> tarjeta) : base(app)
        {
            Tarjeta = tarjeta;
            Bancos = Facade.GetBancos(false, _QueryHelper);
            VigenciaDesde = DateTime.Now;

            DiasDisponible = new List<DayOfWeek>()
            {
                DayOfWeek.Sunday,
                DayOfWeek.Monday,
                DayOfWeek.Tuesday,
                DayOfWeek.Wednesday,
                DayOfWeek.Thursday,
                DayOfWeek.Friday,
                DayOfWeek.Saturday
            };

            InitializeComponent();
            // Selections can only be added after InitializeComponent creates the list;
            // ListDisponible_SelectedIndexChanged ignores them because the control is not loaded
            // yet.
            ListDisponible.SelectedItems.Add(DayOfWeek.Sunday);
            ListDisponible.SelectedItems.Add(DayOfWeek.Monday);
            ListDisponible.SelectedItems.Add(DayOfWeek.Tuesday);
            ListDisponible.SelectedItems.Add(DayOfWeek.Wednesday);
            ListDisponible.SelectedItems.Add(DayOfWeek.Thursday);
            ListDisponible.SelectedItems.Add(DayOfWeek.Friday);
            ListDisponible.SelectedItems.Add(DayOfWeek.Saturday);

            List<TarjetaCredito> tarjetasCredito = Facade.GetAllObject<TarjetaCredito>(_QueryHelper, true, x => x.PlanesPagos);
            _listTarjetaPlan = tarjetasCredito.Select(t => new TarjetaPlan(t)).OrderBy(x => x.Nombre).ToList();
            
            List<TarjetaPlan> hijos = new List<TarjetaPlan>();
            // Flattens every card's children so the grid shows one row per plan; DoSave reads Plan
            // from the selected rows.
            _listTarjetaPlan.ForEach(tp =>
            {
                hijos.AddRange(tp.Hijos);
            });
            GridPlanesPago.ItemsSource = hijos;
            LoadSucursales();
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // The check runs only if some share is set. Lifted nullable addition yields null when
            // any share is null, and null != 100 fails the check. Example: bank 30 and company 80
            // make the client share -10; the sum is 100, but the negative client share is
            // rejected.
            if (PorcentajeInteresAbsorcionBanco != null || PorcentajeInteresAbsorcionCliente != null ||
                PorcentajeInteresAbsorcionEmpresa != null)
            {
                var sum = PorcentajeInteresAbsorcionBanco + PorcentajeInteresAbsorcionCliente + PorcentajeInteresAbsorcionEmpresa;
                if (sum != 100 || PorcentajeInteresAbsorcionCliente < 0)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.ConfigPromoFinancieras_WrongSumAbsorcionInteres,
                        EntitiesFields.Property_PorcentajeInteresAbsorcionBanco,
                        EntitiesFields.Property_PorcentajeInteresAbsorcionEmpresa,
                        EntitiesFields.Property_PorcentajeInteresAbsorcionCliente), wait);
                    return false;
                }
            }
            
            // Only rows the user selected in the grid become promotions; an empty selection stops
            // the save.
            var itemsSource = GridPlanesPago.SelectedItems.OfType<TarjetaPlan>().ToList();
            if (!itemsSource.Any())
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ConfigPromoFinanciera_SeleccionarTarjetaCredito, wait);
                return false;
            }
            List<EntityID<PlanPagos>> planesPago = itemsSource.Select(x => x.Plan.GetEntityID()).ToList();

            // Index 0 applies the discount on the invoice and index 1 on the account statement,
            // clearing the other field; any other index leaves both unchanged.
            if (TxtDesc != null)
            {
                switch (RbDescuentosList.SelectedIndex)
                {
                    case 0:
                        DescuentoEstadoCuenta = null;
                        DescuentoEnFactura = Descuento;
                        break;
                    case 1:
                        DescuentoEnFactura = null;
                        DescuentoEstadoCuenta = Descuento;
                        break;
                }
            }

            // If no branch or group is selected, the user must confirm; declining returns false
            // before anything is created.
            if (!ListSucursales.SelectedItems.Any() && !ListGruposSucursal.SelectedItems.Any())
            {
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow,
                        Labels.ConfigPromoFinanciera_SucursalNoSeleccionada)) return false;
            }
            
            // Banco is dereferenced here, so a bank must be chosen. The client share and
            // PorcentajeAbosrcionPromoBanco are not passed.
            var promos = Facade.CreatePromocionesFinancieras(planesPago, Nombre, Banco.GetEntityID(),
                PorcentajeInteresAbsorcionBanco, PorcentajeInteresAbsorcionEmpresa,
                DiasParaCobro, PorcentajeAbosrcionPromo, DescuentoEnFactura, DescuentoEstadoCuenta,
                ListDisponible.SelectedItems.Cast<DayOfWeek>().ToList(), VigenciaDesde, VigenciaHasta,
                 !string.IsNullOrWhiteSpace(ImporteDesde) ? decimal.Parse(ImporteDesde) : (decimal?) null, 
                  !string.IsNullOrWhiteSpace(ImporteHasta) ? decimal.Parse(ImporteHasta) : (decimal?) null, TopeReintegro);
            // Branch assignment happens only when the facade returned promotions and at least one
            // branch or group is selected.
            if (promos!=null && (ListSucursales.SelectedItems.Any() || ListGruposSucursal.SelectedItems.Any()))
                AsignarPromocionesASucursales(promos);

            // Marks the use case as successful before closing the window.
            CasoResult = true;
            Close(wait);
            return true;
        }

        protected override void OnEscape(WaitCursorHelper wait)
        {
            Close(wait);
        }

        private void ListDisponible_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // IsLoaded keeps the selections made in the constructor from flagging the form as
            // modified.
            if (IsLoaded)
                SetModified(sender as FrameworkElement);
        }

        /// <summary>
        /// Switching the discount type clears the discount and the promo absorption. The change
        /// notifications make the bound editors show the cleared values.
        /// </summary>
        private void RadioButtonList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Descuento = null;
            RaisePropertyChanged(this, x => x.Descuento);
            PorcentajeAbosrcionPromo = null;
            RaisePropertyChanged(this, x => x.PorcentajeAbosrcionPromo);
            SetModified(sender as FrameworkElement);
        }

        private void TextEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Derives the client share from the other two, counting null as 0. Example: bank 30
            // and company 50 give 20.
            PorcentajeInteresAbsorcionCliente = 100 - (PorcentajeInteresAbsorcionBanco ?? 0) -
                                                (PorcentajeInteresAbsorcionEmpresa ?? 0);
            RaisePropertyChanged(this, x => x.PorcentajeInteresAbsorcionCliente);
        }
        
        private void DateEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Rounds only a date entered when the field was empty. Setting EditValue re-enters the
            // handler with a non-null OldValue, so it does not loop.
            if (e.OldValue == null && e.NewValue != null)
            {
                ((DateEdit) sender).EditValue = DateTimeUtil.GetDateCeiling((DateTime) e.NewValue);
            }
        }
        
        /// <summary>
        /// Same first-entry rounding as DateEdit_EditValueChanged, with any exception passed to the
        /// shared handler.
        /// </summary>
        private void DateEditVD_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                if (e.OldValue == null && e.NewValue != null)
                    ((DateEdit) sender).EditValue = DateTimeUtil.GetDateCeiling((DateTime) e.NewValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void PorcentajeAbosrcionEmpresa_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Example: promo 70 sets bank to 30. The bank editor's handler then recomputes 100 -
            // 30 = 70, so the pair settles.
            if (PorcentajeAbosrcionPromo != null)
            {
                PorcentajeAbosrcionPromoBanco = 100 - PorcentajeAbosrcionPromo;
                RaisePropertyChanged(this, x => x.PorcentajeAbosrcionPromoBanco);
            }
        }

        private void PorcentajeAbosrcionPromoBanco_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (PorcentajeAbosrcionPromoBanco != null)
            {
                PorcentajeAbosrcionPromo = 100 - PorcentajeAbosrcionPromoBanco;
                RaisePropertyChanged(this, x => x.PorcentajeAbosrcionPromo);
            }
        }

        private void Descuento_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // A non-zero discount with no absorption entered defaults the promo absorption to 100.
            if (Descuento != null && Descuento != 0 && PorcentajeAbosrcionPromo == null)
            {
                PorcentajeAbosrcionPromo = 100;
                RaisePropertyChanged(this, x => x.PorcentajeAbosrcionPromo);
            }
        }

        private void BtnNextTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same handler serves two buttons: BtnNextTab goes to the promotion tab and
                // BtnFinalTab to the branches tab.
                if ((sender as Button) == BtnNextTab)
                    tabPromocion.IsSelected = true;
                else if ((sender as Button) == BtnFinalTab)
                    tabSucursales.IsSelected = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void BtnPreviousTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // BtnFirstTab returns to the cards tab and BtnPreviousTab to the promotion tab.
                if ((sender as Button) == BtnFirstTab)
                    tabTarjetas.IsSelected = true;
                else if ((sender as Button) == BtnPreviousTab)
                    tabPromocion.IsSelected = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        private void LoadSucursales()
        {
            try
            {
                // Without a session company the branch and group lists stay unbound and empty.
                if (App.SessionManager.Empresa == null) return;

                // Loads the company with its branches and each branch's deposits in one query.
                var empresa = Facade.GetEmptyObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper, true,
                    x => x.Sucursales[0].Depositos);
                
                Sucursal sucursalActual = App.SessionManager.Sucursal != null ? empresa.Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault() : null;
                // Keeps non-deleted branches and removes the session branch so it can be re-added
                // at the front. That order stays in the property only, because binding reorders
                // the list by Borrado and then Nombre.
                Sucursales = empresa.Sucursales.Where(x => !x.Borrado).OrderBy(x => x.DescripcionAbreviada)
                    .Except(new List<Sucursal> {sucursalActual}).ToList();
               
                GrupoSucursales =
                    Facade.GetAllObject<GrupoSucursales>(_QueryHelper, true, x => x.Sucursales).ToList();
                
                if(sucursalActual!=null)
                    Sucursales.Insert(0,sucursalActual);


                ListSucursales.ItemsSource = Sucursales.OrderByDescending(x => x.Borrado).ThenBy(x => x.Nombre);
                ListGruposSucursal.ItemsSource = GrupoSucursales.OrderBy(x=>x.Nombre);
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Sends all selected branch and group IDs with the promotion IDs in one facade call under
        /// a wait cursor. Exceptions are handled here, so DoSave still closes the dialog.
        /// </summary>
        private void AsignarPromocionesASucursales(List<EntityID<PromocionFinanciera>> promos)
        {
            try
            {
                using (WaitCursor())
                {
                    var gruposSucursales =
                        ListGruposSucursal.SelectedItems.Cast<GrupoSucursales>().Select(x => x.GetEntityID())
                            .ToList();
                    var sucursales = ListSucursales.SelectedItems.Cast<Sucursal>().Select(x => x.GetEntityID())
                        .ToList();
                    Facade.SaveSucursalPromociones(sucursales, gruposSucursales, promos);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
