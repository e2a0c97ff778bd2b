/*
 * Lists promotional coupons in a lookup window, lets an authorized user bulk-generate new ones,
 * and toggles visibility of the coupon code column. Searches read the public filter properties and
 * pass them to ServerFacade.GetCuponesPromoByFilter, which supplies the grid rows. The constructor
 * rejects any facade other than ServerFacade, so later casts to it can rely on that type. The
 * edit-form override replaces single-item editing with an authorization check, an input dialog,
 * server-side generation and a refresh of the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.Utils;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Entities;
using BeldeVik.Properties;
using IPoint.Server.BL;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Lógica de interacción para CuponPromoSelection.xaml
    /// </summary>
    public partial class CuponPromoSelection : SingletonEntitySelectionWindow<CuponPromo, CuponPromoSelection>
    {
        /// <summary>
        /// Filter values read on each search; an explicit CuponPromoID takes precedence over
        /// NumeroCupon.
        /// </summary>
        public long? CuponPromoID { get; set; }
        public string NumeroCupon { get; set; }
        public string TextoCupon { get; set; }
        public DateTime? FechaEmisionDesde { get; set; }
        public DateTime? FechaEmisionHasta { get; set; }
        public DateTime? FechaVencimientoDesde { get; set; }
        public DateTime? FechaVencimientoHasta { get; set; }
        public DateTime? FechaUsoDesde { get; set; }
        public DateTime? FechaUsoHasta { get; set; }
        /// <summary>
        /// Currency list for the generation dialog, loaded on first use and then reused for the
        /// lifetime of the window.
        /// </summary>
        private List<Moneda> Monedas { get; set; }

    /// <summary>
    /// The facade type is checked before InitializeComponent, so a wrong facade fails before any UI
    /// is built.
    /// </summary>
    protected CuponPromoSelection(IIPointApp app, SelectionType mode) :base(app, mode)
    {
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            InitializeComponent();
        }

        public CuponPromoSelection() : this(null, SelectionType.LookupEdit) { }

        /// <summary>
        /// Builds a new window on every call in LookupEdit mode.
        /// </summary>
        public static CuponPromoSelection GetInstance(IIPointApp app)
        {
            return new CuponPromoSelection(app, SelectionType.LookupEdit);
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            long? cuponPromoID = CuponPromoID;

            // The coupon number is turned into an ID only when no ID was set; if both are null,
            // null is sent and the ID plays no part in the filter.
            if (!cuponPromoID.HasValue && NumeroCupon != null)
                cuponPromoID = CuponPromo.GetIDFromCodigo(NumeroCupon);

            return (Facade as ServerFacade).GetCuponesPromoByFilter(cuponPromoID, this.TextoCupon, this.FechaEmisionDesde, this.FechaEmisionHasta,
                this.FechaVencimientoDesde, this.FechaVencimientoHasta, this.FechaUsoDesde, this.FechaUsoHasta).Cast<EntitySelectionData>().ToList();
        }


        /// <summary>
        /// The id argument is not used; the action requires authorization under the bulk-generation
        /// security code, then asks for quantity, text, amount, currency and expiry, generates the
        /// coupons on the server, records the authorization and re-runs the search.
        /// </summary>
        protected override void ShowEditForm(long? id, WaitCursorHelper wait)
        {
            try
            {
                var autorizacion = new AutorizacionWindow(App, ContainerWindow,
                        typeof(CuponPromo), 0,
                        Labels.CuponesPromo_AutCuponesPromoTitle, Labels.CuponesPromo_AutCuponesPromoDenied, null, null, true, FuncionesSeguridadCodes.GENERACION_MASIVA_CUPONES_PROMO);

                if (autorizacion.ShowWindowDialog(cursor: wait) == true)
                {
                    MessageInputPopup msgInputP = new MessageInputPopup("Generar Cupon Promo");

                    // The currency list is fetched once, ordered by Nombre, and reused on later
                    // generations.
                    if (Monedas == null)
                        Monedas = Facade.GetAllObject<Moneda>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();

                    // Quantity uses an integer mask ("D") and amount a numeric mask ("N"), so the
                    // later Convert calls receive numeric input.
                    msgInputP.AddTextField(EntitiesFields.Property_Cantidad, null, true, DevExpress.Xpf.Editors.MaskType.Numeric, "D");
                    msgInputP.AddTextField(EntitiesFields.Cupon_Texto);
                    msgInputP.AddTextField(EntitiesFields.Property_Monto, null, true, DevExpress.Xpf.Editors.MaskType.Numeric, "N");
                    msgInputP.AddComboField(EntitiesFields.Entity_Moneda, null, true, Monedas);
                    msgInputP.AddDateField(EntitiesFields.Property_FechaVencimiento);

                    if (msgInputP.ShowWindowDialog(cursor: wait) == true)
                    {
                        int cantidad = Convert.ToInt32(msgInputP.GetFieldValue(EntitiesFields.Property_Cantidad));
                        string texto = Convert.ToString(msgInputP.GetFieldValue(EntitiesFields.Cupon_Texto));
                        decimal monto = Convert.ToDecimal(msgInputP.GetFieldValue(EntitiesFields.Property_Monto));
                        Moneda moneda = (Moneda)msgInputP.GetFieldValue(EntitiesFields.Entity_Moneda);
                        DateTime fechaVencimiento = Convert.ToDateTime(msgInputP.GetFieldValue(EntitiesFields.Property_FechaVencimiento));

                        var serverFacade = Facade as ServerFacade;
                        if (serverFacade == null)
                            throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

                        // Generation needs the selected currency's ID, so a currency must be
                        // chosen in the dialog.
                        serverFacade.GenerarCupononesPorMonto(texto, fechaVencimiento, new EntityID<Moneda>(moneda.ID), monto, null, cantidad);

                        // Any failure while saving the authorization record is discarded, so the
                        // coupons already generated are still shown by the refresh below.
                        try { Facade.SaveAutorizacion(autorizacion.Autorizacion); }
                        catch { }

                        // Re-runs the search so the newly generated coupons appear in the grid.
                        ExecuteSearch(wait, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from authorization, the dialog or generation are reported with this
                // window as context.
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Showing the CodigoEncriptado column requires authorization on each attempt, while hiding
        /// it never does.
        /// </summary>
        private void MostrarCodigosCupones_ItemClick(object sender, ItemClickEventArgs e)
        {

            bool visible = this.MainGrid.Columns["CodigoEncriptado"].Visible;

            if (!visible)
            {
                using (var cursor = new WaitCursorHelper(this))
                {
                    var autorizacion = new AutorizacionWindow(App, ContainerWindow,
                            typeof(CuponPromo), 0,
                            Labels.CuponesPromo_AutMostrarCodigosCuponesTitle, Labels.CuponesPromo_AutMostrarCodigosCuponesDenied, null, null, true);

                    if (autorizacion.ShowWindowDialog(cursor: cursor) == true)
                        this.MainGrid.Columns["CodigoEncriptado"].Visible = true;
                }
            }
            else
            {
                this.MainGrid.Columns["CodigoEncriptado"].Visible = false;
            }
        }
    }
}
