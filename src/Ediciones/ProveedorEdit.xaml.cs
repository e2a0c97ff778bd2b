/*
 * Edits one Proveedor in a form built on the generic entity-edit base, which calls these overrides
 * to load, create, bind and save it. A loaded or new provider always carries DatosEmpresa with at
 * least one principal address. After an entity is set, change tracking starts on the provider and
 * its company data, and the company-data user control is rebound to it. On save, the control first
 * writes its values back, then ServerFacade persists the provider. Two event handlers set the
 * tax-number label and input mask from the company's default registration type, and open an
 * account-statement popup.
 */
using System.Collections.Generic;
using System.Windows;
using IPoint.Entities;
using System;
using IPoint.Commons.UI.Interfaces;
using IPoint.Server.BL;
using System.Windows.Controls;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;

namespace BeldeVik.Ediciones
{
    /// <summary>
    /// Interaction logic for ProveedorEdit.xaml
    /// </summary>
    public partial class ProveedorEdit : IPoint.Commons.UI.BaseWindows.EntityEditForm<IPoint.Entities.Proveedor>
    {
        public ProveedorEdit(IIPointApp app)
            : base(app)
        {        
            // SaveEntity casts Facade to ServerFacade with as and calls SaveProveedor, so a
            // different facade would fail only at save time with a null reference; this check
            // makes it fail at construction instead.
            if (!(this.Facade is ServerFacade))
                throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException("Facade debe ser ServerFacade");

            InitializeComponent();

            // UsrDatosEmpresa exists only after InitializeComponent has loaded the XAML, so this
            // has to come after that call.
            this.UsrDatosEmpresa.ParentWindow = this;
        }        

        protected override Proveedor RetrieveSelectedEntity(long id)
        {
            // The provider is requested together with the two paths passed as lambdas, the first
            // address's Direccion and the Contacto.
            var proveedor = Facade.GetObjectByID<Proveedor>(id, null, true,
                                        x => x.DatosEmpresa.Direcciones[0].Direccion,
                                        x => x.DatosEmpresa.Contacto);

            // Ensures index 0 exists, the position named in the path above, by adding an empty
            // principal address when the stored provider has none; that added entry is new, not
            // loaded.
            if (proveedor.DatosEmpresa.Direcciones.Count == 0)
                proveedor.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion
                {
                    TipoDireccion = TipoDireccion.Principal,
                    Direccion = new Direccion(),
                });

            return proveedor;
        }

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            base.OnActualSetted(wait);

            // Actual may be null here, and both tracking calls dereference it and its
            // DatosEmpresa, so they are skipped in that case.
            if (Actual != null)
            {
                Actual.StartTrackings(x => x.DatosEmpresa);


                //Tracking de propiedades de navegacion que necesita control
                Actual.DatosEmpresa.StartTrackings(x => x.Contacto, x => x.Direcciones);
            }
        }


        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            // The DataContext is set before UpdateTarget so the control refreshes from the new
            // DatosEmpresa, and only then does the base raise the change.
            this.UsrDatosEmpresa.DataContext = Actual.DatosEmpresa;            

            this.UsrDatosEmpresa.UpdateTarget();

            base.RaiseActualChanged(wait);
        }


        protected override void SaveEntity(WaitCursorHelper wait)
        {          
            // This runs first so values edited in the user control are written into
            // Actual.DatosEmpresa before the provider is saved; in the reverse order the save
            // would miss those edits.
            this.UsrDatosEmpresa.UpdateSource(this.Facade);

            (this.Facade as ServerFacade).SaveProveedor(this.Actual);
        }


        protected override Button DeleteButton
        {
            get { return this.BtnDelete; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get
            {
                return new List<FrameworkElement>
                {
                    this.ValidationContainer,
                };
            }
        }

        /// <summary>
        /// Builds the same shape that RetrieveSelectedEntity guarantees: a contact and one
        /// principal address with an empty Direccion.
        /// </summary>
        protected override Proveedor NewItem(WaitCursorHelper wait)
        {
            var newProv = new global::IPoint.Entities.Proveedor
            {
                DatosEmpresa = new DatosEmpresa
                {
                    Contacto = new DatosEmpresaContacto(),
                }
            };

            newProv.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion
            {
                TipoDireccion = TipoDireccion.Principal,
                Direccion = new Direccion()
            });

            newProv.IDEmpresa = App.SessionManager.Empresa.ID;

            // The cast gives both operands the common type ISTEntity so ?? can pick between them;
            // the branch is used when the session has one, otherwise the company.
            var testSucursalOEmpresa = (ISTEntity)App.SessionManager.Sucursal ?? App.SessionManager.Empresa;

            var p = Facade.GetValorParametro(testSucursalOEmpresa, IPoint.Commons.Properties.ParametrosCodes.PROVEEDOR_NUM_CONTABILIDAD_AUTO, true, _QueryHelper);

            // Auto-numbering applies only when the parameter exists and reads true; a missing or
            // false parameter stores "0".
            if (p != null && p.GetBoolean())
            {
                newProv.NroContabilidad = Facade.GetNextNumeroProveedorContabilidad();
            }
            else
            {
                newProv.NroContabilidad = "0";
            }

            //Proveedor.Codigo
            var codProv = Facade.GetValorParametro(testSucursalOEmpresa, IPoint.Commons.Properties.ParametrosCodes.PROVEEDOR_CODIGO_AUTO, true, _QueryHelper);

            // Unlike NroContabilidad, Codigo gets no fallback and stays unset when this parameter
            // is missing or false.
            if (codProv != null && codProv.GetBoolean())
            {
                newProv.Codigo = Facade.GetNextNumeroProveedor();
            }
            
            return newProv;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        private void NumRegImpositivoLbl_Initialized(object sender, EventArgs e)
        {
            try
            {
                // The same handler serves the label and the editor; the runtime type of sender
                // decides which of the two branches runs.
                if (sender is TextBlock)
                {
                    var txt = sender as TextBlock;
                    // The converter is invoked directly rather than through a binding, with null
                    // target type, parameter and culture.
                    txt.Text = new TipoRegistroImpositivoLabelConverter().Convert(this.App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault,
                                                                                  null,
                                                                                  null,
                                                                                  null).ToString();
                }

                if (sender is DevExpress.Xpf.Editors.TextEdit)
                {
                    var txt = sender as DevExpress.Xpf.Editors.TextEdit;
                    txt.MaskType = DevExpress.Xpf.Editors.MaskType.RegEx;
                    txt.MaskUseAsDisplayFormat = true;

                    // Only RUT, CUIT and RU get a mask; any other type leaves Mask as it was, even
                    // though MaskType has already been switched to RegEx.
                    switch (this.App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                    {
                        case TipoRegistroImpositivo.RUT:
                            txt.Mask = NumRegImpositivoUtils.RUT_MASK;
                            break;
                        case TipoRegistroImpositivo.CUIT:
                            txt.Mask = NumRegImpositivoUtils.CUIT_MASK;
                            break;
                        case TipoRegistroImpositivo.RU:
                            txt.Mask = NumRegImpositivoUtils.RUT_PY_MASK;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LnkVerSaldoProveedor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ecc = new global::IPoint.Commons.UI.Clientes.EstadoCuentaCliente(this.App);

                var args = new global::IPoint.Commons.UI.BaseWindows.CancelLoadingEventArgs();
                // OnLoading is called before showing so the screen can refuse to open; a cancel
                // shows its reason as an information message and no popup appears.
                ecc.OnLoading(args);

                if (args.Cancel)
                {
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, args.CancelMotive);
                    return;
                }

                ecc.ShowPopup(this.ContainerWindow);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
