/*
 * Lets the user choose the values a product import still lacks. Each of six selectors (management
 * unit, supplier, season, temporality, quality and the sale flag) is shown only when its column
 * name is missing from the caller's comma-separated field list. A price import shows only quality.
 * The lookup lists are loaded before the XAML is built, and confirming stores a true result and
 * closes the window.
 */
using DevExpress.Xpf.Editors;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.Interfaces;
using System.Windows.Documents;
using IPoint.Entities.Utils;
using System.Windows.Threading;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json.Linq;
using DevExpress.Xpf.Carousel;
using IPoint.Common.BL.Utils;
using System.Linq.Expressions;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using IPoint.Commons.UI.Controls;
using IPoint.Commons;
using DevExpress.Xpf.LayoutControl;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ImportProductWizzard.xaml
    /// </summary>
    public partial class ImportProductWizzard : CasoUso
    {
        #region Prop

        public List<Temporada> Temporadas { get; set; }
        public List<Calidad> Calidades { get; set; }        
        public List<UnidadGestion> UnidadGestionLookup { get; set; }
        public UnidadGestion SelectedUnidadGestion { get; set; }
        public Proveedor SelectedProveedor { get; set; }
        public Calidad SelectedCalidad { get; set; }
        public Temporada SelectedTemporada { get; set; }
        public TemporalidadProducto SelectedTemporalidad { get; set; }
        public bool EsSaldo { get; set; }
        /// <summary>
        /// Each Visibility value is set once in the constructor; these auto-properties raise no
        /// change notice, so a later assignment would not reach bound controls by itself.
        /// </summary>
        public Visibility UnidadGestionVisible { get; set; }
        public Visibility ProveedorVisible { get; set; }
        public Visibility TemporadaVisible { get; set; }
        public Visibility TemporalidadVisible { get; set; }
        public Visibility CalidadVisible { get; set; }
        public Visibility EsSaldoVisible { get; set; }

        #endregion

        #region Props Constantes

        /// <summary>
        /// These column names are compared exactly, case and spaces included, against the items of
        /// the fields list; a match collapses the matching selector.
        /// </summary>
        public string UnidadGestionFieldName = "CodigoUnidadGestion";
        public string ProveedorFieldName = "CodigoProveedor";
        public string TemporadaFieldName = "CodigoTemporada";
        public string TemporalidadFieldName = "Temporalidad";
        public string CalidadFieldName = "CodigoCalidad";
        public string EsSaldoFieldName = "IndicadorSaldo";

        #endregion
        
        #region Ctor

        /// <summary>
        /// When esImpoPrecios is true, fields is never read; otherwise fields must be non-null,
        /// because it is split.
        /// </summary>
        public ImportProductWizzard(IIPointApp app, string fields, bool esImpoPrecios) : base(app)
        {
            // A price import ignores the field list entirely and leaves quality as the only
            // selector shown.
            if (esImpoPrecios)
            {
                // solo muestro calidad
                CalidadVisible = Visibility.Visible;
                UnidadGestionVisible = Visibility.Collapsed;
                ProveedorVisible = Visibility.Collapsed;
                TemporadaVisible = Visibility.Collapsed;
                TemporalidadVisible = Visibility.Collapsed;
                EsSaldoVisible = Visibility.Collapsed;
            }
            else
            {
                // Split does no trimming: "CodigoProveedor,CodigoCalidad" collapses the supplier
                // and quality selectors, but with "CodigoProveedor, CodigoCalidad" the item "
                // CodigoCalidad" matches nothing, so quality stays visible.
                var fieldsArray = fields.Split(',');

                UnidadGestionVisible = fieldsArray.Contains(UnidadGestionFieldName) ? Visibility.Collapsed : Visibility.Visible;
                ProveedorVisible = fieldsArray.Contains(ProveedorFieldName) ? Visibility.Collapsed : Visibility.Visible;
                TemporadaVisible = fieldsArray.Contains(TemporadaFieldName) ? Visibility.Collapsed : Visibility.Visible;
                TemporalidadVisible = fieldsArray.Contains(TemporalidadFieldName) ? Visibility.Collapsed : Visibility.Visible;
                CalidadVisible = fieldsArray.Contains(CalidadFieldName) ? Visibility.Collapsed : Visibility.Visible;
                EsSaldoVisible = fieldsArray.Contains(EsSaldoFieldName) ? Visibility.Collapsed : Visibility.Visible;
            }
            
            // Lookups and visibilities are filled before InitializeComponent so the bindings
            // created while the XAML loads already find their values.
            InitWindow();
            InitializeComponent();
        }

        #endregion
        #region Interfaz
        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        #endregion
        #region Metodos Privados

        private void InitWindow()
        {           
            // Management units and qualities come from the facade through the shared query helper;
            // seasons reuse the PrincipalBase list instead of a new query.
            UnidadGestionLookup = Facade.GetAllObject<UnidadGestion>(_QueryHelper);
            Temporadas = PrincipalBase.AllTemporadas;
            Calidades = Facade.GetAllEmptyObject<Calidad>(_QueryHelper);            
        }
        #endregion

        #region Eventos

        /// <summary>
        /// The result flags are set before Close so the caller sees a confirmed outcome once the
        /// window has closed.
        /// </summary>
        private void BtnConfirmarNueva_Click(object sender, RoutedEventArgs e)
        {                                 
            IsModificationControlEnabled = false;
            CasoResult = true;
            ConfirmOnCancel = false;
            Close();            
        }

        /// <summary>
        /// This handler does not close the window itself.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Sets CasoResult to false, so the caller can tell cancel from confirm by this flag.
            CasoResult = false;
        }

        /// <summary>
        /// SelectEntity yields null when nothing is picked, and null is passed back; a picked
        /// supplier is fetched again by its ID.
        /// </summary>
        private object SearchProveedorClick(WaitCursorHelper wait)
        {
            var entity = SelectEntity<Proveedor>(wait);
            return (entity != null) ? Facade.GetEmptyObjectByID<Proveedor>(entity.ID, _QueryHelper) : null;                             
        }

        /// <summary>
        /// The wait helper is not used; the lookup is by code alone.
        /// </summary>
        private object SearchProveedorByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetEmptyObjectByCode<Proveedor>(code, _QueryHelper);
        }
        #endregion
    }
}
