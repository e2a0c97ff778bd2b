#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Configuracion;
using IPoint.Common.BL;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.XtraEditors.DXErrorProvider;

#endregion

namespace BeldeVik.Ediciones
{
    /// <summary>
    ///     Interaction logic for TipoDocumentoEdit.xaml
    ///     Contiene la pantalla de edición de Tipos de Documento.
    /// </summary>
    public partial class TipoDocumentoEdit : EntityEditForm<TipoDocumento>
    {
        private List<TipoMovimientoCaja> AllTiposMovCajaLookup;

        /// <summary>
        ///     Constructor del Edit de TipoDocumento.
        ///     Inicializa las listas y los lookup de movimientos caja y stock.
        /// </summary>
        public TipoDocumentoEdit(IIPointApp app) : base(app)
        {
            // Facade is the base facade cast with 'as', so it is null whenever the app's facade is
            // not a ServerFacade. Every lookup below depends on it.
            if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            //Asignación de listas default
            AllTiposMovCajaLookup = new List<TipoMovimientoCaja>(Facade
                .GetAllObject<TipoMovimientoCaja>(_QueryHelper, true));

            // This is assigned before InitializeComponent so that CmbTipoMovCaja, which binds to
            // TiposMovCajaLookup, finds a list on its first binding. It starts unfiltered until
            // UpdateTipoMovimientoCajaSource narrows it.
            TiposMovCajaLookup = AllTiposMovCajaLookup;

            // The CollectionViewSource resources only exist after InitializeComponent. Every
            // Resources[...] access has to come after this call.
            InitializeComponent();

            // This one fetched list is split by sign. The exit lookup shows only negative stock
            // movements and the entry lookup only positive ones.
            var tipoMovStockLookup = Facade.GetAllObject<TipoMovimientoStock>(_QueryHelper, true);

            // Asigno la lista al lookup de Tipo Mov Stock de signo negativo
            (Resources["tipoMovStockNegativoLookup"] as CollectionViewSource).Source =
                tipoMovStockLookup.Where(x => x.Signo == Signo.Negativo);

            // Asigno la lista al lookup de Tipo Mov Stock de signo positivo
            (Resources["tipoMovStockPositivoLookup"] as CollectionViewSource).Source =
                tipoMovStockLookup.Where(x => x.Signo == Signo.Positivo);

            // Asigno la lista de valores de TipoDocumento.Tipo Enum al control CmbTipo
            (Resources["tipoValues"] as CollectionViewSource).Source =
                TipoDocLabelConverter.Values;

            // Asigno la lista de valores de TipoDocumento.ModoTipoDocumento Enum al control CmbModoTipoDocumento
            (Resources["modoTipoDocumentoValues"] as CollectionViewSource).Source =
                ModoTipoDocumentoLabelConverter.Values;

            // Asigno la lista de rols
            (Resources["AllRolesLookup"] as CollectionViewSource).Source =
                Facade.GetAllEmptyObject<Rol>(_QueryHelper, true);
        }

        /// <summary>
        ///     Propiedad del Facade específico de ServerApp
        /// </summary>
        public new ServerFacade Facade
        {
            get => base.Facade as ServerFacade;
        }

        #region Propiedades

        private ComboBoxEdit cmbRoles { get; set; }

        /// <summary>
        ///     Propiedad que almacena la lista de tipos de documentos que se utilizan
        ///     para que muevan caja dependiendo del signo del TipoDocumento.Devolución y TipoDocumento.Tipo
        /// </summary>
        public List<TipoMovimientoCaja> TiposMovCajaLookup { get; set; }

        /// <summary>
        ///     Propiedad que almacena si el actual mueve caja.
        /// </summary>
        public bool MueveCaja { get; set; }

        /// <summary>
        ///     Propiedad que almacena los días de vencimiento del tipo de documento.
        ///     Solo es de relevancia cuando el tipo de documento es Vale.
        /// </summary>
        public decimal DiasVencimiento { get; set; }

        /// <summary>
        ///     Propiedad que almacena la cantidad de líneas del formulario para su impresión.
        /// </summary>
        public decimal CantLineasFormulario { get; set; }

        /// <summary>
        ///     Propiedad que almacena las vias en las que se debe imprimir este tipo de documento
        /// </summary>
        public decimal CantViasImprimir { get; set; }

        #endregion

        #region Eventos

        /// <summary>
        ///     Evento de carga del control de roles.
        ///     Guarda la referencia al control y marca los roles autorizados del actual.
        /// </summary>
        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            // This keeps a reference to the roles combo, because DoSave reads the selected roles
            // from this control, not from a binding.
            cmbRoles = sender as ComboBoxEdit;

            // Cuando se está editando un TipoDocumento que ya está en la base, tiene roles y se muestran.
            if (Actual != null)
                foreach (Rol role in Actual.RolesAutorizados)
                    cmbRoles.SelectedItems.Add(role);
        }

        #endregion Eventos

        #region Eventos que responden a una acción del usuario

        /// <summary>
        ///     Evento que responde al cambio de selección en el control CmbTipo.
        ///     Actualiza los modos de impresión disponibles y recupera los TipoDocumento que cumplen el filtro
        ///     para mostrar en TipoDocumento.TipoDocGeneracionVale.
        ///     Si el TipoDocumento es nuevo, además actualiza su configuración por defecto y los controles visibles.
        /// </summary>
        private void TipoChangedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // Editors can raise EditValueChanged before any entity is assigned, so the handler
                // returns early while Actual is null.
                if (Actual == null) return;

                // Only Vale offers the Charter print mode, and it is selected by default. For
                // other types the list drops Charter, but a previously selected Charter value is
                // not reset here.
                if (Actual.Tipo == TipoDoc.Vale)
                {
                    //Si es vale tiene todos los modos de impresión
                    RblModoImpresion.ItemsSource = new[]
                    {
                        ModoImpresion.Texto_AlineadoConTipoLetraFormulario,
                        ModoImpresion.Formulario_SoloDatos,
                        ModoImpresion.Charter
                    };
                    RblModoImpresion.SelectedItem = ModoImpresion.Charter;
                }
                else //los demás no tienen modo charter
                {
                    RblModoImpresion.ItemsSource = new[]
                    {
                        ModoImpresion.Texto_AlineadoConTipoLetraFormulario,
                        ModoImpresion.Formulario_SoloDatos
                    };
                }


                // A type cannot reference itself, so the current ID is excluded from the
                // candidates.
                var tipoDocs = Facade.GetAllEmptyObject<TipoDocumento>(_QueryHelper, true)
                    .Where(x => x.ID != Actual.ID); // Filtro todos menos el actual
                // For a Pedido, the same field and lookup are reused to choose a Remito to serve,
                // and the label changes to match.
                if (Actual.Tipo == TipoDoc.Pedido)
                {
                    //Filtro los tipo documento que son remito
                    (Resources["tipoDocValeLookup"] as CollectionViewSource).Source =
                        tipoDocs.Where(x => x.Tipo == TipoDoc.Remito);
                    ItemTipoDocGenVale.Label = EntitiesFields.Property_TipoRemitoAServir;
                }
                else
                {
                    //Filtro los tipo documento que son vale
                    (Resources["tipoDocValeLookup"] as CollectionViewSource).Source =
                        tipoDocs.Where(x => x.Tipo == TipoDoc.Vale);

                    ItemTipoDocGenVale.Label = EntitiesFields.Property_TipoDocGeneracionVale;
                }

                // El signo de los movimientos de caja depende del Tipo.
                UpdateTipoMovimientoCajaSource();

                // Solo si es nuevo actualizo la configuración por defecto del tipo de documento.
                if (!Actual.IsNewEntity()) return;

                if (!Actual.InternoSistema)
                {
                    // A Remito defaults to moving stock. A Pedido is cleared to move neither stock
                    // nor cash, and is neither a sale nor a cash sale. These defaults are skipped
                    // for internal system types.
                    if (Actual.Tipo
                        == TipoDoc.Remito) //Los movimientos de stock son automaticos en esos tipos de doc.
                        Actual.MueveStock = true;
                    else if (Actual.Tipo == TipoDoc.Pedido)
                    {
                        Actual.MueveStock = false;
                        Actual.Ventas = false;
                        Actual.EsContado = false;
                        Actual.TipoMovimientoCaja = null;
                    }
                }

                // Invoices and credit notes always default to calculating taxes, even when they
                // are internal system types.
                if (Actual.Tipo == TipoDoc.Factura || Actual.Tipo == TipoDoc.NotaCrédito)
                    Actual.CalculaImpuestos = true;

                // Limpio los valores seleccionados de los movimientos de stock
                var franqSalida = CmbTipoMovimientoStockSalida;
                var franqEntrada = CmbTipoMovimientoStockEntrada;
                // The stock movement selections are reset because the allowed movements depend on
                // the new Tipo.
                franqEntrada.SelectedItem = null;
                franqSalida.SelectedItem = null;

                // Visibility is recalculated last, after the defaults above have changed
                // MueveStock and the other flags.
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que responde al cambio en la selección de Tipo de Impresión
        /// </summary>
        private void RBtnTipoImpresion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // NOP
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que responde al cambio en la selección de Modo de Impresión
        /// </summary>
        private void RBtnModoImpresion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // NOP
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que responde a la selección o des-selección del control ChkEsDevolucion
        /// </summary>
        private void ChkEsDevolucion_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // EsDevolucion flips the cash movement sign, so the lookup is rebuilt before the
                // visibility pass.
                UpdateTipoMovimientoCajaSource();
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que responde a la selección o des-selección del control ChkAdmiteCancelacion.
        ///     Controla la visibilidad de TipoDocumento.ContraDoc correspondiente al estado
        /// </summary>
        private void ChkAdmiteCancelacion_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que responde al cambio en el control que selecciona el
        ///     Modo de TipoDocumento.Modo.
        ///     Controla la visibilidad de los controles dependientes de la selección.
        /// </summary>
        private void ModoTipoDocumentoChangedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateControls();
                // Actual is re-raised so that bindings depending on Modo re-evaluate.
                RaisePropertyChanged(this, x => x.Actual);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Controles genéricos

        /// <summary>
        ///     Evento genérico que responde al cambio en la selección de ciertos controles que
        ///     afectan a la visibilidad de otros controles.
        /// </summary>
        private void ChangedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateControls();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Eventos de validación del formulario

        /// <summary>
        ///     Valida que el valor no sea nulo ni vacío, solo si el control que lo origina está visible.
        /// </summary>
        private void ValidateString(string fieldName, ValidationEventArgs e)
        {
            // Hidden fields are not required. A collapsed control skips the required check, so
            // values such as the cash movement type are mandatory only when their row is shown.
            var control = e.Source as Control;
            if (control == null) return;
            if (control.IsVisible) UIHelper.ValidateString(e, e.Value, fieldName, true);
        }

        /// <summary>
        ///     Evento que valida que el valor no sea nulo ni vacío
        /// </summary>
        private void TxtCodigo_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                ValidateString(EntitiesFields.Property_Codigo, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que valida que el valor no sea nulo ni vacío
        /// </summary>
        private void TxtNombre_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                ValidateString(EntitiesFields.TipoDocumento_Nombre, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que valida que el valor no sea nulo ni vacío
        /// </summary>
        private void TxtPrefijo_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                ValidateString(EntitiesFields.Property_Prefijo, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que valida que el valor no sea nulo o vacío
        /// </summary>
        private void CmbTipoMovimientoStock1_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                if (Actual == null) return;
                ValidateString(EntitiesFields.TipoDocumento_TipoMovimientoStockSalida, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que valida que el valor no sea nulo o vacío
        /// </summary>
        private void CmbTipoMovimientoStock2_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                ValidateString(EntitiesFields.TipoDocumento_TipoMovimientoStockEntrada, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que valida que el valor no sea nulo o vacío
        /// </summary>
        private void CmbTipoMovimientoCaja_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                ValidateString(EntitiesFields.Property_TipoMovimientoCaja, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que valida el contra-doc
        ///     que venga asignado si admite cancelación.
        /// </summary>
        private void CmbContraDoc_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                // A cancellation document is required only when AdmiteCancelacion is set and the
                // type is Factura, NotaCrédito or Remito, which is where the field is shown. The
                // error is Critical.
                if (Actual.AdmiteCancelacion
                    && (Actual.Tipo == TipoDoc.Factura || Actual.Tipo == TipoDoc.NotaCrédito ||
                        Actual.Tipo == TipoDoc.Remito)
                    && e.Value == null)
                    e.SetError(Labels.MtoTipoDocumento_AdmiteCancelacion_ContraDocVacio, ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento de validación del tipo de documento de generación de vale
        /// </summary>
        private void CmbGenVale_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Eventos de modificación de la imagen de menú

        /// <summary>
        ///     Evento para abrir la pantalla de manejo de imágenes, busqueda de imagenes seleccionado
        /// </summary>
        private void EditImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button reuses the image grid's click handler with null event args. That
                // handler does not read its args.
                GridImagen_MouseLeftButtonUp(sender, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que actualiza la imagen de menú haciendo click con el mouse.
        /// </summary>
        private void GridImagen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var form = new MtoImagenes(App, true, CategoriaImagen.Menu, _QueryHelper);
                    // The selected image is re-read by ID, so Actual holds an Imagen obtained
                    // through this form's query helper and not the picker's instance.
                    if (form.ShowPopup(ContainerWindow, wait))
                    {
                        var item = Facade.GetEmptyObjectByID<Imagen>(form.SelectedItem.ID, _QueryHelper, true);
                        Actual.ImagenMenu = item;
                        RaiseActualChanged(wait);
                        // The image is not a bound editor, so the change is flagged as a
                        // modification explicitly.
                        this.SetModified(ImgImagen);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        ///     Evento que elimina la imagen de menú haciendo click sobre el boton.
        /// </summary>
        private void RemoveImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing an image that is already absent does nothing, and the form is not
                // refreshed.
                if (Actual.ImagenMenu != null)
                    using (var wait = WaitCursor())
                    {
                        Actual.ImagenMenu = null;
                        RaiseActualChanged(wait);
                    }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #endregion

        #region Métodos necesarios para manejar modificaciones en la UI

        /// <summary>
        ///     Método que toma el ID del TipoDocumento seleccionado para editar y obtiene, con todos los
        ///     métodos de carga necesarios, la información requerida por el form.
        /// </summary>
        protected override TipoDocumento RetrieveSelectedEntity(long id)
        {
            // Roles and the vale generation type are loaded with the entity. The roles combo and
            // DoSave both use RolesAutorizados.
            return Facade.GetObjectByID<TipoDocumento>(id, _QueryHelper, true, x => x.RolesAutorizados,
                x => x.TipoDocGeneracionVale);
        }

        /// <summary>
        ///     Método que actualiza los lookup y controles del form cuando el Actual TipoDocumento
        ///     se setea. Esta actualización siempre pasa por la obtención de la info, es por eso que existe.
        /// </summary>
        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            base.OnActualSetted(wait);

            // The contradocument candidates are every other type. The vale or remito lookup reuses
            // the same query.
            var tipoDocLookup = Facade
                .GetAllEmptyObject<TipoDocumento>(_QueryHelper, true)
                .Where(x => x.ID != Actual.ID); // Filtro todos menos el actual

            // Asigno la lista al lookup de CmbTipoContraDoc
            (Resources["tipoDocLookup"] as CollectionViewSource).Source =
                tipoDocLookup;

            // In the non-Pedido branch the label is not reset, unlike in TipoChangedHandler.
            if (Actual.Tipo == TipoDoc.Pedido)
            {
                //Filtro los tipo documento que son remito
                (Resources["tipoDocValeLookup"] as CollectionViewSource).Source =
                    tipoDocLookup.Where(x => x.Tipo == TipoDoc.Remito);
                ItemTipoDocGenVale.Label = EntitiesFields.Property_TipoRemitoAServir;
            }
            else
            {
                //Filtro los tipo documento que son vale
                (Resources["tipoDocValeLookup"] as CollectionViewSource).Source =
                    tipoDocLookup.Where(x => x.Tipo == TipoDoc.Vale);
            }

            // Asigno la lista de valores de TipoDocumento.TipoDocumentoRemitoDestino Enum al control CmbTipoDocRemitoDestino
            (Resources["tipoRemitoDestinoLookup"] as CollectionViewSource).Source =
                TipoDocumentoRemitoDestinoLabelConverter.Values;
        }

        /// <summary>
        ///     Método que se encarga de ejecutar los eventos y procedimientos cuando se actualiza el Actual
        ///     de la instancia Edit.
        /// </summary>
        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            base.RaiseActualChanged(wait);

            if (Actual == null) return;

            // Recupero solo los movimientos de caja que cumplen el filtro dependiendo del signo del TipoDocumento
            MueveCaja = Actual.TipoMovimientoCaja != null;
            RaisePropertyChanged(this, x => x.MueveCaja);

            // The spin editors bind to form-level decimal copies. These are refreshed on every
            // load so that the editors show the entity's values.
            DiasVencimiento = Actual.DiasVencimiento;
            RaisePropertyChanged(this, x => x.DiasVencimiento);

            CantLineasFormulario = Actual.CantLineasFormulario;
            RaisePropertyChanged(this, x => x.CantLineasFormulario);

            CantViasImprimir = Actual.CantViasImprimir;
            RaisePropertyChanged(this, x => x.CantViasImprimir);

            UpdateTipoMovimientoCajaSource();
        }

        /// <summary>
        ///     Función que maneja la acción de grabar el TipoDocumento.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // The spin editors bind to decimal properties on the form, not to Actual. Their values
            // are copied back here with a truncating cast before anything is validated or saved.
            // Without this step, edits made in those editors never reach the entity.
            Actual.CantViasImprimir = (int)CantViasImprimir;
            Actual.CantLineasFormulario = (int)CantLineasFormulario;
            Actual.DiasVencimiento = (int)DiasVencimiento;
            // TipoDocumentoRemitoDestino is also stored as its integer value in tTipoDocDestino.
            // The integer is refreshed on every save, so it always matches the enum.
            Actual.tTipoDocDestino = (int)Actual.TipoDocumentoRemitoDestino;

            // The authorized roles are replaced entirely by the items checked in the combo. If the
            // combo's Loaded handler has not run, cmbRoles is still null and this loop throws.
            Actual.RolesAutorizados.Clear();
            //Agrego roles seleccionados a la lista
            foreach (Rol rol in cmbRoles.SelectedItems) Actual.RolesAutorizados.Add(rol);

            //limpiar texto de vias si viene en null
            if (Actual.TextoVias == null)
                Actual.TextoVias = "";

            //Si hay vías a imprimir, su cantidad debe coincidir con la cantidad de textos separados por ';'
            if (Actual.CantViasImprimir != 0
                && Actual.CantViasImprimir != Actual.TextoVias.Split(';').Length)
            {
                // Valida que la cantidad de vías coincida con los textos indicados en TextoVias
                MessageHandler.ShowErrorMessage(
                    ContainerWindow,
                    Labels.MtoTiposDocumento_TextoViasNoCorrespondeACantVias,
                    wait);
                return false;
            }

            // A Manual type needs at least one form line. A zero count is rejected here, before
            // base.DoSave is called.
            if (Actual.Modo == ModoTipoDocumento.Manual && Actual.CantLineasFormulario == 0)
            {
                // Valida que la cantidad de formularios no sea cero si el tipo de documento es Manual
                MessageHandler.ShowErrorMessage(ContainerWindow,
                    Labels.MtoTipodocumento_ManualCantFormsCero, wait);
                return false;
            }

            // The base save runs only after both checks above pass. A false return leaves the form
            // open with the values already copied into Actual.
            return base.DoSave(closing, wait);
        }

        /// <summary>
        ///     Método que se encarga de persistir el Actual en el Facade.
        /// </summary>
        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // Solamente mantengo los movimientos de caja seleccionados
            // si el TipoDocumento mueve caja
            if (!MueveCaja)
                Actual.TipoMovimientoCaja = null;

            // Solamente mantengo los movimientos de stock seleccionados
            // si el TipoDocumento mueve stock
            if (!Actual.MueveStock)
            {
                Actual.TipoMovimientoStockSalida = null;
                Actual.TipoMovimientoStockEntrada = null;
            }

            // Solamente mantengo el TipoDocumento seleccionado como contradoc
            // si el TipoDocumento admite cancelación
            if (!Actual.AdmiteCancelacion)
                Actual.TipoDocContraDoc = null;

            // The save goes through ServerFacade.SaveTipoDocumento. This is why the constructor
            // refuses any Facade that is not a ServerFacade.
            Facade.SaveTipoDocumento(Actual);
        }

        /// <summary>
        ///     Propiedad que se utiliza para markear el botón de borrado de entidades
        /// </summary>
        protected override Button DeleteButton
        {
            get =>
                BtnDelete;
        }

        /// <summary>
        ///     Propiedad que informa los controles que son necesarios chequear en IPointControlValidationDelegate
        /// </summary>
        protected override List<FrameworkElement> ControlsToFocus
        {
            get =>
                new List<FrameworkElement>
                {
                    ValidationContainer
                };
        }

        /// <summary>
        ///     Propiedad que informa el control que se utiliza como título en EntityEditForm
        /// </summary>
        public override FrameworkElement ContentTitleElement
        {
            get =>
                ContentTitle;
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        ///     Método que actualiza la inforamción de los controles del form para mostrarlos según la
        ///     condición que dicta Actual.Devolución y Actuals.Tipo
        /// </summary>
        private void UpdateTipoMovimientoCajaSource()
        {
            Signo tipoMovCajaSigno = Actual.EsDevolucion ^ (Actual.Tipo == TipoDoc.NotaCrédito || Actual.Tipo == TipoDoc.NotaDébito)
                ? Signo.Negativo
                : Signo.Positivo;

            // This list is always rebuilt from the unfiltered cache, never from the current
            // TiposMovCajaLookup. Filtering the filtered list would leave it empty after a single
            // sign flip.
            TiposMovCajaLookup =
                AllTiposMovCajaLookup.Where(x => x.Signo == tipoMovCajaSigno).ToList();

            // CmbTipoMovCaja binds to TiposMovCajaLookup on this form, and the property is a plain
            // auto-property, so the combo sees the new list only when this notification is raised.
            RaisePropertyChanged(this, x => x.TiposMovCajaLookup);
        }

        /// <summary>
        ///     Método que actualiza la información y la visibilidad de los controles del form dependientes
        ///     del estado del Actual. Debe llamarse éste método cada vez que el Actual es recuperado.
        /// </summary>
        public void UpdateControls()
        {
            if (Actual == null)
                return;

            #region Configuracion en caja y stock

            // Both stock movement rows follow MueveStock. Once hidden, their required validation
            // no longer applies.
            MovStockEntrada.Visibility = Visible(Actual.MueveStock);
            MovStockSalida.Visibility = Visible(Actual.MueveStock);

            ItemMueveCaja.Visibility = Visible(
                Actual.Tipo == TipoDoc.Factura ||
                Actual.Tipo == TipoDoc.NotaCrédito || Actual.Tipo == TipoDoc.Recibo
                || Actual.Tipo == TipoDoc.NotaDébito);

            // The cash movement row needs the "Mueve caja" row to be visible and the flag to be
            // checked. A type without that row never shows, and never requires, a cash movement.
            ItemMovCaja.Visibility = Visible(ItemMueveCaja.Visibility == Visibility.Visible && MueveCaja);

            #endregion

            SPDiasVenc.Visibility = Visible(Actual.Tipo == TipoDoc.Vale);

            ItemChkReqFactura.Visibility = Visible(Actual.Tipo == TipoDoc.Remito);

            ItemChkEsDevolucion.Visibility = Visible(Actual.Tipo == TipoDoc.Recibo ||
                                                     Actual.Tipo == TipoDoc.Remito ||
                                                     Actual.Tipo == TipoDoc.Factura ||
                                                     Actual.Tipo == TipoDoc.NotaCrédito);

            ItemTipoContraDoc.Visibility = Visible(Actual.AdmiteCancelacion &&
                                                   (Actual.Tipo == TipoDoc.Factura ||
                                                    Actual.Tipo == TipoDoc.NotaCrédito ||
                                                    Actual.Tipo == TipoDoc.Remito));
            ItemAdmCancelacion.Visibility = Visible(Actual.Tipo == TipoDoc.Factura ||
                                                    Actual.Tipo == TipoDoc.NotaCrédito ||
                                                    Actual.Tipo == TipoDoc.Remito);

            ItemTipoDocGenVale.Visibility = Visible((Actual.Tipo == TipoDoc.Factura &&
                                                     !Actual.EsDevolucion) || Actual.Tipo == TipoDoc.Pedido);

            ItemCondicionIVA.Visibility = Visible(Actual.Tipo == TipoDoc.Factura);

            ItemTipoDocRemitoDestino.Visibility =
                Visible(Actual.Tipo == TipoDoc.Remito || Actual.Tipo == TipoDoc.Pedido);

            // Unticking AdmiteCancelacion clears the contradocument immediately, and not only at
            // save time.
            CmbTipoContraDoc.IsEnabled = Actual.AdmiteCancelacion;
            if (!CmbTipoContraDoc.IsEnabled) Actual.TipoDocContraDoc = null;

            // Only Factura, NotaCrédito and Remito keep a contradocument here, matching the
            // validator.
            if (Actual.Tipo != TipoDoc.Factura && Actual.Tipo != TipoDoc.NotaCrédito &&
                Actual.Tipo != TipoDoc.Remito) Actual.TipoDocContraDoc = null;

            // Any type other than Factura or Pedido loses TipoDocGeneracionVale on every refresh.
            // For Pedido this field holds the Remito to serve.
            if (Actual.Tipo != TipoDoc.Factura && Actual.Tipo != TipoDoc.Pedido) Actual.TipoDocGeneracionVale = null;

            // Validación
            UIHelper.DoValidateInVisual(ValidationContainer);

            #region Campos de DB

            //InternoSistema
            ChkInterno.IsEnabled = false;

            //Tipo
            CmbTipo.IsEnabled = !Actual.InternoSistema;

            //Codigo
            TxtCodigo.IsEnabled = !Actual.InternoSistema;

            //MueveStock
            ChkMueveStock.IsEnabled = !Actual.InternoSistema;
            // These enabled states are assigned in order. The dependency rules further down
            // override some of the InternoSistema flags, so the last assignment wins. For example,
            // ChkContado ends up enabled for any Factura, even an internal one.
            CmbTipoMovimientoStockSalida.IsEnabled = !Actual.InternoSistema;
            CmbTipoMovimientoStockEntrada.IsEnabled = !Actual.InternoSistema;

            //MueveCaja
            ChkMueveCaja.IsEnabled = !Actual.InternoSistema;
            //TipoMovimientoCaja
            CmbTipoMovCaja.IsEnabled = !Actual.InternoSistema;

            //AdmiteCancelacion
            ChkAdmiteCancelacion.IsEnabled = !Actual.InternoSistema;

            //CalculaImpuestos
            ChkCalculaImpuestos.IsEnabled = !Actual.InternoSistema;

            //GeneraAsiento
            ChkGeneraAsiento.IsEnabled = !Actual.InternoSistema;

            //EsContado
            ChkContado.IsEnabled = !Actual.InternoSistema;

            //ReqFactura
            ChkReqFactura.IsEnabled = !Actual.InternoSistema;

            //EsDevolucion
            ChkEsDevolucion.IsEnabled = !Actual.InternoSistema;

            //TipoDocContraDoc
            CmbTipoContraDoc.IsEnabled = !Actual.InternoSistema;

            //TipoDocGeneracionVale
            CmbTipoDocGenVale.IsEnabled = !Actual.InternoSistema || Actual.Tipo == TipoDoc.Pedido;

            //TipoDocumentoRemitoDestino
            CmbTipoDocRemitoDestino.IsEnabled = !Actual.InternoSistema;

            //Manual
            RblModoImpresion.IsEnabled = !Actual.Manual;

            #endregion

            #region Reglas de dependencia de controles

            //EsContado
            ChkContado.IsEnabled = Actual.Tipo == TipoDoc.Factura || Actual.Tipo == TipoDoc.NotaCrédito;

            //MueveStock
            ChkMueveStock.IsEnabled = !(Actual.Tipo == TipoDoc.Pedido);

            //MueveCaja
            CmbTipoMovCaja.IsEnabled = !(Actual.Tipo == TipoDoc.Pedido);

            //TipoMovimientoStockSalida
            CmbTipoMovimientoStockSalida.IsEnabled = Actual.MueveStock;

            #endregion
        }

        /// <summary>
        /// Hidden items are collapsed rather than hidden, so they take no space in the layout.
        /// ValidateString also skips them because IsVisible becomes false.
        /// </summary>
        private Visibility Visible(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
