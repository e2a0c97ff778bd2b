/*
 * Maintenance window for TipoEmpleado records on the generic MtoBasico base. It loads every type
 * through the server facade and saves one through SaveTipoEmpleado. Unlike the other two windows,
 * it also overrides deletion and enables removal in its initialization parameters.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using IPoint.Commons.UI.Interfaces;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using IPoint.Common.BL.Utils;

using IPoint.Commons.UI.BaseWindows;
using IPoint.Entities;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoTiposEmpleado.xaml
    /// </summary>
    public partial class MtoTiposEmpleado : MtoBasico<TipoEmpleado>
    {
        public ServerFacade ServerFacade
        {
            get { return (ServerFacade)Facade; }
        }

        public MtoTiposEmpleado(IIPointApp app)
            : base(app)
        {

        }

        protected override List<TipoEmpleado> NewItemList()
        {
            return ServerFacade.GetAllObject<TipoEmpleado>();
        }
        protected override void SaveEntity(TipoEmpleado e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTipoEmpleado(e);

        }
        /// <summary>
        /// Calls DeleteTipoEmpleado on the Facade property itself, without the ServerFacade cast
        /// used for loading and saving.
        /// </summary>
        protected override void DeleteEntity(TipoEmpleado e, WaitCursorHelper wait)
        {
            this.Facade.DeleteTipoEmpleado(e);
        }
        protected override MtoBasico<TipoEmpleado>.InitParams Initialize()
        {
            // Builds the XAML first so that MtoControl is assigned before it is returned to the
            // base.
            InitializeComponent();
            // CanRemove is set to true here alongside the DeleteEntity override above.
            return new InitParams
            {
                ControlBasico = MtoControl,
                CanRemove = true
            };
        }
    }
}
