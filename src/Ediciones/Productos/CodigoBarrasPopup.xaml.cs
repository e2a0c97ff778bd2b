using System;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Permite agregar un codigo de barras para un determinado proveedor dentro del reporte de SKU
    /// </summary>
    public partial class CodigoBarrasPopup
    {
        private ConfiguracionSKUEmpresa Window { get; set; }

        private IIPointApp App { get { return Window.App; } }

        private ServerFacade ServerFacade { get { return this.App.Facade as ServerFacade; } }

        private QueryHelper _QueryHelper { get { return Window._QueryHelper; } }

        /// <summary>
        /// Valor del codigo de barras definido por el usuario
        /// </summary>
        public string CodigoBarras { get; set; }

        public Proveedor Proveedor { get; set; }

        public CodigoBarrasPopup(ConfiguracionSKUEmpresa window)
        {
            // Must be set before any lookup runs, since App, ServerFacade and _QueryHelper all
            // read through it.
            this.Window = window;

            InitializeComponent();
            // The dialog binds to itself, so the barcode and supplier typed by the user end up in
            // CodigoBarras and Proveedor, where the calling screen reads them after ShowDialog.
            this.DataContext = this;
            this.TxtCode.Focus();
        }

        /// <summary>
        /// Busca un proveedor dado un codigo
        /// </summary>
        private Object BtnEditProveedor_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return this.ServerFacade.GetObjectByCode<Proveedor>(code, this._QueryHelper, true);
        }

        /// <summary>
        /// Busca un proveedor dada una pantalla
        /// </summary>
        private Object BtnEditProveedor_SearchButtonClick(WaitCursorHelper wait)
        {
            // Cancelling the search screen yields null, which leaves no supplier chosen; otherwise
            // the supplier is reloaded by its ID so a full entity is returned rather than the
            // selection data.
            EntitySelectionData<Proveedor> item = this.App.SelectEntity<Proveedor>(this.Window.ContainerWindow, wait);
            
            if (item != null)
                return this.ServerFacade.GetObjectByID<Proveedor>(item.ID, this._QueryHelper, true);

            return null;
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult to true is what tells the caller the values were accepted;
                // closing with Cancelar leaves it false.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

    }
}
