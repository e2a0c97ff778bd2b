/*
 * Implements a screen that searches financial promotions and changes the validity dates of several
 * of them at once. The constructor fills the bank, card and promotion-name lists from the server
 * facade before the UI is built. The search button runs a filtered query with the bound filter
 * properties and replaces the grid's collection. The update button asks for new dates for the rows
 * selected in the grid, checks them, saves them through the facade and then writes the same dates
 * onto the in-memory rows.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.Grid;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Common.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Mantenimientos
{
    public partial class ActualizacionPromoFinanciera : CasoUso
    {

        /// <summary>
        /// Uses an "as" cast, so if the base facade is not a ServerFacade this yields null and
        /// every Facade call throws NullReferenceException.
        /// </summary>
        private ServerFacade Facade => base.Facade as ServerFacade;
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }


        public List<string> PromocionesLookUp { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<PromocionFinanciera> PromocionesFinancieras { get; set; }
        public List<Banco> Bancos { get; set; }
        public List<TarjetaCredito> Tarjetas { get; set; }

        public string NombrePromocion { get; set; }

        public TarjetaCredito TarjetaCredito { get; set; }

        public Banco Banco { get; set; }


        public ActualizacionPromoFinanciera(IIPointApp app) : base(app)
        {
            // These lists are filled before InitializeComponent because their auto-property
            // setters raise no change notification, so bindings created in XAML must find them
            // already loaded.
            this.Tarjetas = Facade.GetAllEmptyObject<TarjetaCredito>(base._QueryHelper, true).OrderBy(x => x.Nombre).ToList();
            this.Bancos = Facade.GetBancos(false, base._QueryHelper);
            PromocionesLookUp = Facade.GetNombresPromocionesDistinct();
            this.InitializeComponent();
        }

        #region CasoUso Implementation

        public override FrameworkElement ContentTitleElement => ContentTitle;

        #endregion

        #region Barra Lateral
        private void bSearch_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (base.WaitCursor())
                {
                    // Builds a new collection on each search instead of changing the old one, so
                    // the grid only refreshes through the property-change event raised next.
                    PromocionesFinancieras = new System.Collections.ObjectModel.ObservableCollection<PromocionFinanciera>(Facade.GetPromocionesFinancierasTarjetaByFilter(FechaDesde, FechaHasta, Banco.GetEntityID(), TarjetaCredito.GetEntityID(), NombrePromocion, null));
                    RaisePropertyChanged("PromocionesFinancieras");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        private void bActualizarD_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The using block releases the wait cursor on every exit path, including the early
                // returns after a validation message.
                using (var wh = WaitCursor())
                {
                    var promos = GridPromos.SelectedItems.Cast<PromocionFinanciera>().ToList();
                    DateTime fechaDesdeNueva = new DateTime();
                    DateTime fechaHastaNueva = new DateTime();
                    if (!promos.Any())
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, Properties.Labels.ActualizacionPromoFinanciera_ErrorPromoValidation, wh);
                        return;
                    }
                    // Only the first selected row supplies the default dates for the prompt, but
                    // the chosen dates are later applied to every selected row.
                    var promo = promos.First();
                    //Ingreso las fechas
                    MessageInputPopup popup = new MessageInputPopup("Ingrese las fechas");

                    popup.AddDateField(BeldeVik.Properties.Labels.FechaDesde, "", true, "dd/MM/yy HH:mm", promo.VigenciaDesde, false);
                    popup.AddDateField(BeldeVik.Properties.Labels.FechaHasta, "", true, "dd/MM/yy HH:mm", promo.VigenciaHasta, false);
                    if (popup.ShowWindowDialog(wh) == true)
                    {
                        // These casts run only after the dialog is confirmed, so the default
                        // DateTime values set above are never sent to the facade.
                        fechaDesdeNueva = (DateTime)popup.GetFieldValue("Fecha Desde");
                        fechaHastaNueva = (DateTime)popup.GetFieldValue("Fecha Hasta");
                        //Testeo
                        if (fechaDesdeNueva.CompareTo(fechaHastaNueva) > 0)
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, Properties.Labels.ActualizacionPromoFinanciera_ErrorFecha, wh);
                            return;
                        }
                        // Rejects an end date before today's midnight: an end of yesterday at
                        // 23:00 is refused, while today at 00:00 compares equal to DateTime.Today
                        // and is accepted.
                        if (fechaHastaNueva.CompareTo(DateTime.Today) < 0)
                        {
                            MessageHandler.ShowInformationMessage(this.ContainerWindow, Properties.Labels.ActualizacionPromoFinanciera_ErrorFecha, wh);
                            return;
                        }
                        //Actualizo la base de datos y la lista de fechas
                        Facade.ActulizarFechasPromocionesFinancieras(promos.Select(x => x.IDPromocionFinanciera).ToList(), fechaDesdeNueva, fechaHastaNueva);
                        foreach (var promocionF in promos)
                        {
                            promocionF.VigenciaDesde = fechaDesdeNueva;
                            promocionF.VigenciaHasta = fechaHastaNueva;
                        }
                        // Clears the selection so a later update cannot be applied by mistake to
                        // rows that were already changed.
                        GridPromos.UnselectAll();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }

}
