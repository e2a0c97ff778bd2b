/*
 * Maintenance window for cash movement types: rows are read from and saved back through the server
 * facade, the role lookup resource is filled with all Rol records at start-up, and EnableControl
 * narrows which editors are editable. The editor fields are not bound by name; each editor's
 * Loaded handler picks its field by the element's Tag, and EnableControl compares the incoming
 * control against those fields.
 */
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoTiposMovimientoCaja.xaml
    /// </summary>
    public partial class MtoTiposMovimientoCaja : MtoBasico<TipoMovimientoCaja>, INotifyPropertyChanged
    {
        /// <summary>
        /// These stay null until the matching editor raises Loaded, so until then EnableControl
        /// cannot match against them.
        /// </summary>
        IPoint.Commons.UI.Controls.LookUpEditExtended CmbRol;
        IPoint.Commons.UI.Controls.ComboBoxEditEnum CmbSigno;
        DevExpress.Xpf.Editors.TextEdit TxtCodigo;
        DevExpress.Xpf.Editors.CheckEdit ChkInterno;
        public ServerFacade ServerFacade => Facade as ServerFacade;
        public MtoTiposMovimientoCaja(IIPointApp app)
            : base(app)
        {
        }
        protected override List<TipoMovimientoCaja> NewItemList()
        {
            return ServerFacade.GetAllTipoMovimientoCaja(true);
        }
        protected override void SaveEntity(TipoMovimientoCaja e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTipoMovimientoCaja(e);
        }
        protected override MtoBasico<TipoMovimientoCaja>.InitParams Initialize()
        {
            InitializeComponent();
            (MtoControl.Resources["rolLookup"] as CollectionViewSource).Source = ServerFacade.GetAllObject<Rol>(null, true);
            return new InitParams { ControlBasico = MtoControl };
        }
        /// <summary>
        /// With no current item, b passes through unchanged; otherwise it can only be cleared,
        /// never set. For example, if b is true, c is TxtCodigo and the item is InternoSistema,
        /// then ok is false and the control ends up disabled.
        /// </summary>
        public override void EnableControl(Control c, bool b)
        {
            if (Actual != null)
            {
                bool ok = true;
                if (c == ChkInterno)
                    ok = false;
                else if (Actual.InternoSistema)
                {
                    ok = c != CmbSigno &&
                         c != TxtCodigo;
                }
                b &= ok;
            }
            base.EnableControl(c, b);
        }


        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Tag that matches no case is ignored; a null Tag or a sender that is not a
                // FrameworkElement throws, and the catch hands the exception to ExceptionHandler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "CmbRol":
                        CmbRol = sender as IPoint.Commons.UI.Controls.LookUpEditExtended;
                        break;
                    case "CmbSigno":
                        CmbSigno = sender as IPoint.Commons.UI.Controls.ComboBoxEditEnum;
                        break;
                    case "TxtCodigo":
                        TxtCodigo = sender as DevExpress.Xpf.Editors.TextEdit;
                        break;
                    case "ChkInterno":
                        ChkInterno = sender as DevExpress.Xpf.Editors.CheckEdit;
                        break;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }
    }
}
