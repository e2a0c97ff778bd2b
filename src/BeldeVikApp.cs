/*
 * Supplies the Manager application's answers to the shared CommonApp framework: which forms edit,
 * view or select each entity type, and how use cases open inside the Principal2 main window. Edit
 * and view lookups ask the base class first, then check types locally, and throw
 * ErrorDeProgramacionException when neither knows the type. Selection windows instead check local
 * singletons first. Attached use cases become documents under the menu item held in CasoUsoID,
 * while opened remitos, pedidos and invoice queries appear as popups. Operations belonging to the
 * sales application throw or show an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using IPoint.BL;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Busquedas;
using IPoint.Commons.UI.Compras;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Stock;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Busquedas;
using BeldeVik.Ediciones.Productos;
using BeldeVik.Ediciones.Seguridad;
using BeldeVik.Ediciones.Sucursales;
using BeldeVik.Misc;
using BeldeVik.Precios;
using BeldeVik.Stock;
using BeldeVik.Fichas.Productos;

namespace BeldeVik
{
    class BeldeVikApp : CommonApp
    {
        /// <summary>
        /// This is a direct cast, so a main window that is not a Principal2 makes every member
        /// using this property throw.
        /// </summary>
        public Principal2 Principal
        {
            get
            {
                return (Principal2)Application.Current.MainWindow;
            }
        }


        public BeldeVikApp(CasoUsoID casoUsoID) : base(casoUsoID) { }

        public BeldeVikApp(CommonFacade facade) : base(facade) { }

        public BeldeVikApp(CommonFacade facade, CasoUsoID id) : base(facade, id) { }

        /// <summary>
        /// Chains to the facade-and-id constructor with both arguments null.
        /// </summary>
        public BeldeVikApp() : this(null, null) { }

        /// <summary>
        /// The factory overloads return instances of this subclass, so app objects created through
        /// them keep the Manager behavior.
        /// </summary>
        public override IIPointApp CreateNew(CasoUsoID id)
        {
            return new BeldeVikApp(id);
        }

        public override IIPointApp CreateNew(CommonFacade facade)
        {
            return new BeldeVikApp(facade);
        }

        public override IIPointApp CreateNew(CommonFacade facade, CasoUsoID id)
        {
            return new BeldeVikApp(facade, id);
        }

        /// <summary>
        /// Every app instance reports the result of BeldeVik.SessionManager.GetInstance.
        /// </summary>
        public override ISessionManager SessionManager
        {
            get
            {
                return BeldeVik.SessionManager.GetInstance();
            }
        }

        /// <summary>
        /// If an EntityEditForm is already open and SelectOpenedEntityEdit reports true, nothing
        /// new is opened. Otherwise the use case opens as a new document under the menu item in
        /// CasoUsoID.Id, given either as the BarButtonItem or as its name string. Any other id, or
        /// no id, throws. Returns true whenever it does not throw.
        /// </summary>
        public override bool Attach(CasoUso casoUso, Window caller, WaitCursorHelper wait)
        {
            if (casoUso is EntityEditForm && Principal.SelectOpenedEntityEdit(casoUso as EntityEditForm))
                return true;
            if (CasoUsoID != null && CasoUsoID.Id is BarButtonItem)
                Principal.OpenNewDocument(CasoUsoID.Id as BarButtonItem, casoUso, wait);
            else if (CasoUsoID != null && CasoUsoID.Id is String)
                Principal.OpenNewDocument(CasoUsoID.Id as String, casoUso, wait);
            else
                throw new ErrorDeProgramacionException("No se puede hacer attach si el CasoUsoID no es un BarButtonItem o un String con el Name del BarButtonItem");
            return true;
        }

        /// <summary>The types NewEditForm below has a form for.</summary>
        public override bool HasEditForm(Type t) => base.HasEditForm(t) || new[] { typeof(Sucursal), typeof(Deposito), typeof(Producto), typeof(ProductoEmpresa),
            typeof(ListaPrecio), typeof(FallaMercaderia), typeof(Proveedor), typeof(Empleado), typeof(TipoDocumento), typeof(VariableNegocio), typeof(OrdenEntregaParcial) }.Contains(t);

        /// <summary>
        /// Base forms win. The local checks below must stay in step with the type list in
        /// HasEditForm. Producto and ProductoEmpresa share ProductoEdit, and an unlisted type
        /// throws rather than returning null.
        /// </summary>
        public override EntityEditForm NewEditForm<T>()
        {
            EntityEditForm res = base.NewEditForm<T>();
            if (res != null)
                return res;

            Type t = typeof(T);
            if (t == typeof(Sucursal))
                return new SucursalEdit(this);
            if (t == typeof(Deposito))
                return new DepositoEdit(this);
            if (t == typeof(Producto) || t == typeof(ProductoEmpresa))
                return new ProductoEdit(this);
            if (t == typeof(ListaPrecio))
                return new MtoListaPrecios(this);
            if (t == typeof(FallaMercaderia))
                return new FallaEdit(this);
            if (t == typeof(Proveedor))
                return new BeldeVik.Ediciones.ProveedorEdit(this);
            if (t == typeof(Empleado))
                return new EmpleadoEdit(this);
            if (t == typeof(TipoDocumento))
                return new BeldeVik.Ediciones.TipoDocumentoEdit(this);
            if (t == typeof(VariableNegocio))
                return new Mantenimientos.MtoVariablesNegocio(this);
            if (t == typeof(OrdenEntregaParcial))
                return new RecepcionOrdenEntregaParcial(this);
            
            throw new ErrorDeProgramacionException("No se encontró el EntityEditForm.");
        }

        /// <summary>
        /// Base forms win. Factura and Recibo reuse the window from
        /// SingletonEntitySelectionWindow.GetSingle and point it at the given id. FacturaCompra
        /// gets its window from a factory method, and other types throw.
        /// </summary>
        public override CasoUso NewViewForm<T>(long id)
        {
            CasoUso cu = base.NewViewForm<T>(id);
            if (cu != null)
                return cu;
            if (typeof(T) == typeof(Producto))
                return new FichaProducto(this, id, FichaProducto.FichaProductoType.PRODUCTO);
            if (typeof(T) == typeof(ProductoEmpresa))
                return new FichaProducto(this, id, FichaProducto.FichaProductoType.PRODUCTO_EMPRESA);
            if (typeof(T) == typeof(Factura))
            {
                FacturaSelection sel = SingletonEntitySelectionWindow<Factura, FacturaSelection>.GetSingle(this);
                sel.SetFactura(new EntityID<Factura>(id));
                return sel;
            }
            if (typeof(T) == typeof(Recibo))
            {
                ReciboSelection sel = SingletonEntitySelectionWindow<Recibo, ReciboSelection>.GetSingle(this);
                sel.SetRecibo(new EntityID<Recibo>(id));
                return sel;
            }
            if (typeof(T) == typeof(FacturaCompra))
            {
                return FacturaCompraSelection.CreateFacturaCompraSelection(this, new EntityID<FacturaCompra>(id));
            }
                

            throw new ErrorDeProgramacionException("No se encontró el Caso de Uso.");
        }

        /// <summary>
        /// Unlike the edit and view lookups, local singletons are checked before the base class, so
        /// these five types get this application's selection windows. The final cast assumes the
        /// window found is an EntitySelectionWindow of T.
        /// </summary>
        public override EntitySelectionWindow<T> GetEntitySelectionWindow<T>(WaitCursorHelper wait)
        {
            IEntitySelectionWindow res = null;
            Type t = typeof(T);
            if (t == typeof(Deposito))
                res = SingletonEntitySelectionWindow<Deposito, DepositoSelection>.GetSingle(this, wait);
            else if (t == typeof(Producto))
                res = SingletonEntitySelectionWindow<Producto, ProductoSelection>.GetSingle(this, wait);
            else if (t == typeof(ProductoEmpresa))
                res = SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>.GetSingle(this, wait);
            else if (t == typeof(TalleriaProducto))
                res = SingletonEntitySelectionWindow<TalleriaProducto, TalleriaSelection>.GetSingle(this, wait);
            else if (t == typeof(Factura))
                res = SingletonEntitySelectionWindow<Factura, FacturaSelection>.GetSingle(this, wait);
            if (res == null)
                res = base.GetEntitySelectionWindow<T>(wait);
            if (res == null)
                throw new ErrorDeProgramacionException("No se encontró el IEntitySelectionWindow " + typeof(T));
            return (EntitySelectionWindow<T>)res;
        }

        /// <summary>
        /// The RemitoEdit gets its own app instance bound to the remitos submenu item, and it opens
        /// as a document under that item. Select with a null id runs before it is opened.
        /// </summary>
        public override RemitoEdit NewRemito(Window caller, long idTipoDocumentu, WaitCursorHelper wait)
        {
            RemitoEdit d = new RemitoEdit(CreateNew(new CasoUsoID(Principal.SubMenu_StockRemitos)), idTipoDocumentu, false);
            d.Select<Remito>(null, wait);
            Principal.OpenNewDocument(Principal.SubMenu_StockRemitos, d, wait);
            return d;
        }

        /// <summary>
        /// Same flow as NewRemito but under the pedidos submenu, with EsOrigen set before Select
        /// runs.
        /// </summary>
        public override PedidoEdit NewPedido(Window caller, bool esOrigen, Sucursal SucursalOrigen, WaitCursorHelper wait)
        {
            PedidoEdit edit = new PedidoEdit(CreateNew(new CasoUsoID(Principal.SubMenu_StockPedidos)))
            {
                EsOrigen = esOrigen
            };
            edit.Select<Pedido>(null, wait);
            Principal.OpenNewDocument(Principal.SubMenu_StockPedidos, edit, wait);
            return edit;
        }

        /// <summary>
        /// Opens an existing remito as a maximized popup over the main window rather than as a
        /// document. IsReadOnly and Accion are set before Select loads the remito by its ID.
        /// </summary>
        public override RemitoEdit OpenRemito(Remito remito, AccionRemito accion, Window caller, bool editable, WaitCursorHelper wait, bool useMainServerConnection = false)
        {
            RemitoEdit edit = new RemitoEdit(CreateNew(new CasoUsoID(Principal.SubMenu_StockRemitos)), remito.IDTipoDocumento, false);
            edit.IsReadOnly = !editable;
            edit.Accion = accion;
            edit.Select<Remito>(remito.ID, wait);
            edit.IsPopupMaximized = true;
            edit.ShowPopup(Application.Current.MainWindow, wait);
            return edit;
        }

        /// <summary>
        /// This relies on base.NewEditForm producing a PedidoEdit, since the local checks have no
        /// Pedido case. Otherwise the throw or the cast fails.
        /// </summary>
        public override void OpenPedido(Pedido pedido, Window caller, bool editable, WaitCursorHelper wait)
        {
            PedidoEdit edit = (PedidoEdit)NewEditForm<Pedido>();
            edit.IsReadOnly = !editable;
            edit.Select<Pedido>(pedido.ID, wait);
            edit.IsPopupMaximized = true;
            edit.ShowPopup(Application.Current.MainWindow, wait);
        }

        /// <summary>
        /// Attaches an arqueo selection filtered to the given arqueo.
        /// </summary>
        public override void OpenArqueoCaja(ArqueoCaja arqueo, Window caller, bool editable, WaitCursorHelper wait)
        {
            ArqueoSelection asel = ArqueoSelection.GetSelectionWithFilter(this, arqueo, wait);
            Attach(asel, caller, wait);
        }

        public override void OpenAuditoriaHold(Window caller, bool editable, WaitCursorHelper wait)
        {
            AuditoriaMovHold asel = new AuditoriaMovHold(this);
            Attach(asel, caller, wait);
        }

        /// <summary>
        /// A null producto does nothing. Any open SKU configuration document is closed first, so
        /// the new one, built with its own app instance for that submenu item, shows the requested
        /// product.
        /// </summary>
        public override void OpenConfiguracionSKUEmpresa(Window caller, EntityID<ProductoEmpresa> producto, WaitCursorHelper wait)
        {
            if (producto != null)
            {
                Principal2 pp = Application.Current.MainWindow as Principal2;
                BaseLayoutItem ed = pp.DocumentOpened(pp.SubMenu_MantConfigSKU, wait);
                if (ed != null) pp.CloseOpenDocument(ed, wait);
                ConfiguracionSKUEmpresa cse = new ConfiguracionSKUEmpresa(new BeldeVikApp(new CasoUsoID(pp.SubMenu_MantConfigSKU)));
                cse.SetProducto(producto);
                Attach(cse, caller, wait);
            }
        }

        /// <summary>
        /// Both overloads reuse the invoice view window, filtered by cash opening or by client, and
        /// show it as a popup over the caller.
        /// </summary>
        public override void OpenConsultaFacturas(Window caller, EntityID<ArqueoCaja> aperturaID, WaitCursorHelper wait)
        {
            FacturaSelection fs = FacturaSelection.GetInstanceForViewFacturas(this);
            fs.SetAperturaCaja(aperturaID);
            fs.ShowPopup(caller, wait);
        }

        public override void OpenConsultaFacturas(Window caller, Cliente cliente, WaitCursorHelper wait)
        {
            FacturaSelection fs = FacturaSelection.GetInstanceForViewFacturas(this);
            fs.SetCliente(cliente);
            fs.ShowPopup(caller, wait);
        }

        /// <summary>
        /// Reports the feature as unavailable through a message instead of throwing, unlike the
        /// sales-only operations below.
        /// </summary>
        public override void LoadFacturaCompraOrdenParcial(Window caller, WaitCursorHelper wait, List<OrdenEntregaParcialSelectionData> ordenData)
        {
            MessageHandler.ShowErrorMessage(caller, "Esta funcionalidad solo está disponible desde iPoint Sales", wait);
        }

        /// <summary>
        /// Loans, receipt edits, invoicing and payments are not offered here; each of these
        /// overrides throws.
        /// </summary>
        public override void OpenPrestamo(Window caller, EntityID<Cliente> cliente, ModoPrestamo modo, WaitCursorHelper wait)
        {
            throw new ErrorDeProgramacionException("No se puede abrir un Prestamo desde beldeVik");
        }

        public override void EditarReciboVenta(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait)
        {
            throw new ErrorDeProgramacionException("No se puede Editar un Recibo desde beldeVik");
        }

        public override void OpenAddProductWizard(Window caller, WaitCursorHelper wait)
        {
            AddProductWizzard addProd = new AddProductWizzard(this);
            Attach(addProd, caller, wait);
        }

        public override void EditarReciboCompra(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait)
        {
            throw new ErrorDeProgramacionException("No se puede Editar un Recibo desde beldeVik");
        }

        public override void OpenConsultaMovimientosCaja(Window caller, EntityID<ArqueoCaja> aperturaID, WaitCursorHelper wait)
        {
            ConsultaMovimientosCaja fs = new ConsultaMovimientosCaja(this, aperturaID);
            Attach(fs, caller, wait);
        }

        /// <summary>
        /// Identifies this application as the Manager.
        /// </summary>
        public override ApplicationID ApplicationID
        {
            get {
                return ApplicationID.Manager;
            }
        }

        public override void OpenFacturacioneCommerceDashboard(Window caller, WaitCursorHelper wait, EntityID<TipoDocumento> idtipoDoc, EntityID<Moneda> idmoneda, string ecommerceOrderNumber)
        {
            throw new ErrorDeProgramacionException("No se puede abrir la pantalla de facturación desde el Manager");
        }

        public override void PagarFactura(FacturaCompraSelectionData facturaCompraSelectioData, Window ContainerWindow)
        {
            throw new ErrorDeProgramacionException("No se puede pagar facturas desde beldeVik");
        }

        public override void FacturarACliente(long iDCliente, WaitCursorHelper wait)
        {
            throw new ErrorDeProgramacionException("No se puede facturar desde beldeVik");
        }

        public override void FacturarSuspendida(FacturaSelectionData factura, WaitCursorHelper wait)
        {
            throw new ErrorDeProgramacionException("No se puede facturar desde beldeVik");
        }
    }
}
