/*
 * Read-only search window that lists simulated invoices within a date range, optionally filtered
 * by series and number. The window queries ServerFacade.GetFacturasSimulacion with these filters.
 * It wraps each entity in FacturaSimulacionSelectionData, and it disables editing and the detail
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Entities;
using BeldeVik.Properties;
using IPoint.Server.BL;
using IPoint.Commons.Exceptions;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Lógica de interacción para SimulacionFacturaSelection.xaml
    /// </summary>
    public partial class SimulacionFacturaSelection : SingletonEntitySelectionWindow<Factura, SimulacionFacturaSelection>
    {
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public string FacturaSerie { get; set; }
        public int? FacturaNumero { get; set; }

        protected SimulacionFacturaSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            // Both bounds default to today, so the first search covers the current day only.
            this.FechaDesde = DateTime.Today;
            this.FechaHasta = DateTime.Today;
            // Editing and the detail control are turned off before the XAML is initialized.
            this.AllowEdit = false;
            this.ShowViewFichaControl = false;
            InitializeComponent();

            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // The cast is safe to use because the constructor throws when the facade is not a
            // ServerFacade.
            ServerFacade server = Facade as ServerFacade;
            return server.GetFacturasSimulacion(this.FechaDesde, this.FechaHasta, this.FacturaSerie, this.FacturaNumero).Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // The entity is cast with "as", so a non-Factura entity leaves data.Factura null.
            FacturaSimulacionSelectionData data = new FacturaSimulacionSelectionData();
            data.Factura = entity as Factura;

            return data;
        }
    }
}
