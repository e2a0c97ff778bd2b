/*
 * Maintenance window for Impuesto records built on the generic MtoBasico base. The overrides load
 * every tax from the server facade, save one through SaveImpuesto and, during initialization,
 * build the XAML and fill the accounting-account lookup. That lookup is limited to the session's
 * company when one is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

using IPoint.Commons.UI.Interfaces;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using IPoint.Common.BL.Utils;

using IPoint.Commons.UI.BaseWindows;
using IPoint.Entities;
using System.Collections.ObjectModel;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoImpuestos.xaml
    /// </summary>
    public partial class MtoImpuestos : MtoBasico<Impuesto>
    {
        public ServerFacade ServerFacade
        {
            // Casts the inherited Facade, so an InvalidCastException is thrown if the
            // application's facade is not a ServerFacade.
            get { return (ServerFacade)Facade; }
        }

        public MtoImpuestos(IIPointApp app)
            : base(app)
        {

        }

        protected override List<Impuesto> NewItemList()
        {
            return ServerFacade.GetAllObject<Impuesto>();
        }
        protected override void SaveEntity(Impuesto e, WaitCursorHelper wait)
        {
            ServerFacade.SaveImpuesto(e);

        }
        protected override MtoBasico<Impuesto>.InitParams Initialize()
        {
            // Must run first, because MtoControl and its Resources are only assigned once the XAML
            // is built.
            this.InitializeComponent();
            var cuentas = ServerFacade.GetAllObject<CuentaContable>();
            // With no company in session every account is offered; otherwise only accounts whose
            // IDEmpresa equals the session company's ID remain.
            if (App.SessionManager.Empresa != null)
                cuentas = cuentas.Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID).ToList();
            (MtoControl.Resources["cuentaLookup"] as CollectionViewSource).Source = cuentas;
            return new InitParams
            {
                ControlBasico = MtoControl,
            };
        }
        public ObservableCollection<CuentaContable> CuentaContableLookup { get; set; }
    }
}
