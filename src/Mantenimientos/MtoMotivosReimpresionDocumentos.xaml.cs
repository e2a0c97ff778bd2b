/*
 * Maintenance window for MotivoReimpresionDocumento records on the generic MtoBasico base. It
 * loads every reason through the server facade, saves one through SaveMotivoReimpresionDocumento,
 * and hands its XAML control to the base during initialization.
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
    /// Interaction logic for MtoMotivosReimpresionDocumentos.xaml
    /// </summary>
    public partial class MtoMotivosReimpresionDocumentos : MtoBasico<MotivoReimpresionDocumento>
    {
        public MtoMotivosReimpresionDocumentos(IIPointApp app)
            : base(app)
        {

        }
        public ServerFacade ServerFacade
        {
            // Casts the inherited Facade, so an InvalidCastException is thrown if the
            // application's facade is not a ServerFacade.
            get { return (ServerFacade)Facade; }
        }
        protected override List<MotivoReimpresionDocumento> NewItemList()
        {
            return ServerFacade.GetAllObject<MotivoReimpresionDocumento>();
        }
        protected override void SaveEntity(MotivoReimpresionDocumento e, WaitCursorHelper wait)
        {
            ServerFacade.SaveMotivoReimpresionDocumento(e);

        }
        protected override MtoBasico<MotivoReimpresionDocumento>.InitParams Initialize()
        {
            // Builds the XAML first so that MtoControl is already assigned when it is passed to
            // the base below.
            InitializeComponent();
            return new InitParams
            {
                ControlBasico = MtoControl,
            };
        }
    }
}
