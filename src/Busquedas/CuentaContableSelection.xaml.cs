/*
 * Lets the user pick a CuentaContable from a list searched by code. The constructor hides the
 * remove button and turns editing off. GetFilteredItems sends the code box's text to the server
 * facade and returns the matching rows, and CreateDataFromEntity turns one entity into a selection
 * row. Controls_Loaded stores the code box by its Tag when its Loaded event fires, so filtering
 * needs that event to have run first.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.Interfaces;

namespace BeldeVik.Busquedas
{
    public partial class CuentaContableSelection : SingletonEntitySelectionWindow<CuentaContable, CuentaContableSelection>
    {
        /// <summary>
        /// Null until Controls_Loaded sees a control tagged "TxtCodigo".
        /// </summary>
        private DevExpress.Xpf.Editors.TextEdit TxtCodigo;

        protected CuentaContableSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            this.InitializeComponent();

            ShowRemoveButton = false;

            //Mientras no se explique como se usa el AllowEdit (y lo hagan correctamente)
            //Puedo hacer que esto se arregle por medio de esto
            AllowEdit = false;
        }

        #region implementacion base
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Facade is cast to ServerFacade to reach the filter call; the wait helper is not used
            // here.
            return (Facade as ServerFacade).GetCuentasContablesByFilter(TxtCodigo.Text).Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            CuentaContable asEntity = entity as CuentaContable;
            CuentaContableSelectionData otro = new CuentaContableSelectionData()
            {
                Codigo = asEntity.Codigo,
                Nombre = asEntity.Nombre,
                Descripcion = asEntity.Descripcion,                
                IDEmpresa = asEntity.IDEmpresa
            };
            otro.ID = asEntity.ID;
            return otro;
        }
        #endregion

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Tag picks which field to fill and other tags are ignored; an error such as a
                // missing Tag goes to the exception handler instead of leaving the event.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "TxtCodigo":
                        TxtCodigo = sender as DevExpress.Xpf.Editors.TextEdit;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
