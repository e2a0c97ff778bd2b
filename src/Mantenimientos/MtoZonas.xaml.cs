/*
 * Maintenance window for Zona records on the generic MtoBasico base. The list comes from the
 * server facade and saves go through SaveZona. The init parameters set only the control and leave
 * the creation and removal flags at their defaults. There is no DeleteEntity or EnableControl
 * override in this class.
 */
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoZonas.xaml
    /// </summary>
    public partial class MtoZonas : MtoBasico<Zona>, INotifyPropertyChanged
    {
        #region Properties

        public ServerFacade ServerFacade { get { return (ServerFacade)this.Facade; } }

        #endregion

        #region Constructors
        public MtoZonas(IIPointApp app) : base(app) { }
        #endregion

        #region Methods

        protected override List<Zona> NewItemList()
        {
            // The cast throws InvalidCastException if GetAllObject returns a collection that is
            // not a List<Zona>.
            return (List<Zona>)ServerFacade.GetAllObject<Zona>(null, true);
        }

        protected override void SaveEntity(Zona e, WaitCursorHelper wait)
        {
            ServerFacade.SaveZona(e);
        }

        protected override IPoint.Commons.UI.BaseWindows.MtoBasico<Zona>.InitParams Initialize()
        {
            // InitializeComponent runs before MtoControl is read, since that field is only
            // assigned by it.
            InitializeComponent();
            return new MtoBasico<Zona>.InitParams()
            {
                ControlBasico = this.MtoControl
            };
        }
        #endregion


    }
}
