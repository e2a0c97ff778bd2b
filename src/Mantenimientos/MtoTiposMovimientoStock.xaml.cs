/*
 * Maintenance window for stock movement types on the MtoBasico base, with loading, saving and
 * deletion passed to the server facade. As the XAML controls load, Controls_Loaded finds the code
 * editor, the two checks and the sign list by their Tag and keeps them in fields. EnableControl
 * compares each control against those fields and narrows the requested enable flag for the current
 * record before handing it to the base. The system-internal check is never enabled, and on
 * system-internal records the code and requires-document fields are locked as well.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.ComponentModel;
using System.Windows;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Lógica de interacción para MtoTiposMovimientoStock.xaml
    /// </summary>
    public partial class MtoTiposMovimientoStock : MtoBasico<TipoMovimientoStock>, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Null until Controls_Loaded sees the matching Tag, so before then EnableControl
        /// comparisons against it match no control.
        /// </summary>
        DevExpress.Xpf.Editors.TextEdit TxtCodigo;
        DevExpress.Xpf.Editors.CheckEdit ChkRequiereDocumento;
        DevExpress.Xpf.Editors.CheckEdit ChkInternoSistema;
        DevExpress.Xpf.Core.RadioButtonList SignoRBList;
        public ServerFacade ServerFacade { get { return (ServerFacade)this.Facade; } }

        #endregion

        #region Constructors
        public MtoTiposMovimientoStock(IIPointApp app) : base(app) { }
        #endregion

        #region Methods

        protected override System.Collections.Generic.List<TipoMovimientoStock> NewItemList()
        {
            return ServerFacade.GetAllObject<TipoMovimientoStock>(null, true);
        }

        protected override void SaveEntity(TipoMovimientoStock e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTipoMovimientoStock(e);
        }

        protected override void DeleteEntity(TipoMovimientoStock e, WaitCursorHelper wait)
        {
            ServerFacade.DeleteTipoMovimientoStock(e);
        }

        protected override MtoBasico<TipoMovimientoStock>.InitParams Initialize()
        {
            // Only ControlBasico is set, so creation and removal keep the defaults of InitParams.
            InitializeComponent();
            return new MtoBasico<TipoMovimientoStock>.InitParams()
            {
                ControlBasico = this.MtoControl
            };
        }

        #endregion


        /// <summary>
        /// Example: b is true, Actual.InternoSistema is true and c is TxtCodigo, so b1 becomes
        /// false and the base receives false. For any other control b1 stays true and b passes
        /// through unchanged. When Actual is null, no rule applies.
        /// </summary>
        public override void EnableControl(System.Windows.Controls.Control c, bool b)
        {
            if (Actual != null)
            {
                var b1 = true;

                // Se fuerza a estar siempre deshabilitado este check
                if (c == ChkInternoSistema)
                {
                    b1 = false;
                }
                else
                    // de resto si es de sistema, se bloquean algunos checks
                    if (Actual.InternoSistema)
                {
                     b1 = c != ChkRequiereDocumento && c != TxtCodigo;
                }

                // si b1 da False, aunque b diga False, se debe dejar deshabilitado, ya que indica que es de sistema
                b &= b1;
            }

            base.EnableControl(c, b);
        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender with no Tag throws here, and that exception, like any other in this
                // handler, goes to ExceptionHandler.HandleException. Tags that match no case are
                // ignored.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "TxtCodigo": TxtCodigo = sender as DevExpress.Xpf.Editors.TextEdit; break;
                    case "ChkRequiereDocumento": ChkRequiereDocumento = sender as DevExpress.Xpf.Editors.CheckEdit; break;
                    case "ChkInternoSistema": ChkInternoSistema = sender as DevExpress.Xpf.Editors.CheckEdit; break;
                    case "SignoRBList": SignoRBList = sender as DevExpress.Xpf.Core.RadioButtonList; break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

    }
}
