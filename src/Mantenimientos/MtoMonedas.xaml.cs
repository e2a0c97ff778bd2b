/*
 * Maintenance window for Moneda records, built on the generic MtoBasico base. The list is loaded
 * from the server facade and edits are saved back through SaveMoneda. Creating and removing
 * records are switched off in the init parameters. The code field stays read-only whatever enable
 * state is requested, while every other control follows the base.
 */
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
    /// Lógica de interacción para MtoMonedas.xaml
    /// </summary>
    public partial class MtoMonedas : MtoBasico<Moneda>, INotifyPropertyChanged
    {

        /// <summary>
        /// Casts the base Facade on every access, so a facade of another type throws
        /// InvalidCastException here.
        /// </summary>
        public ServerFacade ServerFacade { get { return (ServerFacade)this.Facade; } }

        public MtoMonedas(IIPointApp app) : base(app) { }

        protected override List<Moneda> NewItemList()
        {
            // The returned collection is cast to List<Moneda>, which throws if GetAllObject
            // returns some other collection type.
            return (List<Moneda>)ServerFacade.GetAllObject<Moneda>(null, true);
        }

        protected override IPoint.Commons.UI.BaseWindows.MtoBasico<Moneda>.InitParams Initialize()
        {
            // InitializeComponent must run first, because MtoControl is only assigned by it and
            // would otherwise be null in the parameters.
            InitializeComponent();
            return new MtoBasico<Moneda>.InitParams()
            {
                ControlBasico = this.MtoControl,
                CanCreate = false,
                CanRemove = false
            };
        }

        protected override void SaveEntity(Moneda e, WaitCursorHelper wait)
        {
           ServerFacade.SaveMoneda(e);
        }

        public override void EnableControl(System.Windows.Controls.Control c, bool b)
        {
            // The code editor is found by its XAML Tag and set read-only without calling the base,
            // so b has no effect on it.
            if (c.Tag != null && c.Tag.ToString() =="TxtCodigo") (c as DevExpress.Xpf.Editors.TextEdit).IsReadOnly = true;
            else
                base.EnableControl(c, b);
        }
    }
}
