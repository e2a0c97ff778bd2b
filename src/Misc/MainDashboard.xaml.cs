/*
 * Hosts a dashboard with five views chosen by boolean flags; the app-aware constructor and each
 * click handler leave exactly one flag true. Each handler sets its own flag, clears the other four
 * and raises a change notice for all five so bound elements switch together. Two dashboard events
 * supply data: the connection string is replaced with the server facade's SQL connection, and an
 * ID_Empresa parameter receives the session company's ID.
 */
using DevExpress.DashboardCommon;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using System;
using System.Linq;
using IPoint.Entities.Utils;
using System.Windows.Controls;
using IPoint.Entities;
using System.Runtime.Remoting.Contexts;
using System.Runtime;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Windows;
using DevExpress.Xpf.Editors;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para MainDashboard.xaml
    /// </summary>
    public partial class MainDashboard : CasoUso
    {
        #region Prop
        /// <summary>
        /// The "as" cast yields null when the base facade is not a ServerFacade, and
        /// dashboard_ConfigureDataConnection would then throw on it.
        /// </summary>
        ServerFacade Facade => base.Facade as ServerFacade;
        public bool isComparativoAnual { get; set; }
        public bool isDeudores { get; set; }
        public bool isVentas { get; set; }
        public bool isGanancia { get; set; }
        public bool isProductos { get; set; }
        #endregion
        #region Ctor
        /// <summary>
        /// This constructor leaves every flag false and passes no app to the base.
        /// </summary>
        public MainDashboard()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The annual comparison is the starting view, and its flags are set before
        /// InitializeComponent so the first layout reflects them.
        /// </summary>
        public MainDashboard(IIPointApp app, WaitCursorHelper wait) : base(app)        
        {   
            isComparativoAnual = true;
            isDeudores = false;
            isVentas = false;
            isGanancia = false;
            isProductos = false;
            base.RaisePropertyChanged(nameof(isDeudores));
            base.RaisePropertyChanged(nameof(isComparativoAnual));
            base.RaisePropertyChanged(nameof(isVentas));
            base.RaisePropertyChanged(nameof(isGanancia));
            base.RaisePropertyChanged(nameof(isProductos));
            this.InitializeComponent();
            
        }
        #endregion

        #region evt
        /// <summary>
        /// Every connection is assumed to use custom-string parameters; with another parameter type
        /// cs is null and the assignment throws.
        /// </summary>
        private void dashboard_ConfigureDataConnection(object sender, DevExpress.DashboardCommon.DashboardConfigureDataConnectionEventArgs e)
        {
            var cs = e.ConnectionParameters as DevExpress.DataAccess.ConnectionParameters.CustomStringConnectionParameters;
            
            // The dashboard's stored connection is overridden so it queries the same database the
            // server facade uses.
            cs.ConnectionString = Facade.GetSqlConnection().ConnectionString;            
        }
        /// <summary>
        /// Only a parameter named exactly "ID_Empresa" is filled; if it is absent, the parameters
        /// stay unchanged.
        /// </summary>
        private void dashboard_CustomParameters(object sender, DevExpress.DashboardCommon.CustomParametersEventArgs e)
        {
            var p = e.Parameters.FirstOrDefault(x => x.Name == "ID_Empresa");
            if (p != null)
                p.Value = App.SessionManager.Empresa.ID;
        }
        /// <summary>
        /// A sixth view would need its flag cleared and raised here, in every other handler and in
        /// the constructor to keep exactly one flag true.
        /// </summary>
        private void click_ComparativoAnual(object sender, EventArgs e)
        {
            isComparativoAnual = true;
            isDeudores = false;
            isVentas = false;
            isGanancia = false;
            isProductos = false;
            base.RaisePropertyChanged(nameof(isDeudores));
            base.RaisePropertyChanged(nameof(isComparativoAnual));
            base.RaisePropertyChanged(nameof(isVentas));
            base.RaisePropertyChanged(nameof(isGanancia));
            base.RaisePropertyChanged(nameof(isProductos));
            
        }
        private void click_Deudores(object sender, EventArgs e)
        {
            isDeudores = true;
            isComparativoAnual = false;
            isVentas = false;
            isGanancia = false;
            isProductos = false;
            base.RaisePropertyChanged(nameof(isDeudores));
            base.RaisePropertyChanged(nameof(isComparativoAnual));
            base.RaisePropertyChanged(nameof(isVentas));
            base.RaisePropertyChanged(nameof(isGanancia));
            base.RaisePropertyChanged(nameof(isProductos));
            
        }
        private void click_Ventas(object sender, EventArgs e)
        {
            isDeudores = false;
            isComparativoAnual = false;
            isVentas = true;
            isGanancia = false;
            isProductos = false;
            base.RaisePropertyChanged(nameof(isDeudores));
            base.RaisePropertyChanged(nameof(isComparativoAnual));
            base.RaisePropertyChanged(nameof(isVentas));
            base.RaisePropertyChanged(nameof(isGanancia));
            base.RaisePropertyChanged(nameof(isProductos));
            
        }
        private void click_Ganancia(object sender, EventArgs e)
        {
            isDeudores = false;
            isComparativoAnual = false;
            isVentas = false;
            isGanancia = true;
            isProductos = false;
            base.RaisePropertyChanged(nameof(isDeudores));
            base.RaisePropertyChanged(nameof(isComparativoAnual));
            base.RaisePropertyChanged(nameof(isVentas));
            base.RaisePropertyChanged(nameof(isGanancia));
            base.RaisePropertyChanged(nameof(isProductos));
            
        }
        private void click_Productos(object sender, EventArgs e)
        {
            isDeudores = false;
            isComparativoAnual = false;
            isVentas = false;
            isGanancia = false;
            isProductos = true;
            base.RaisePropertyChanged(nameof(isDeudores));
            base.RaisePropertyChanged(nameof(isComparativoAnual));
            base.RaisePropertyChanged(nameof(isVentas));
            base.RaisePropertyChanged(nameof(isGanancia));
            base.RaisePropertyChanged(nameof(isProductos));
            
        }
        #endregion
    }
}
