/*
 * Lists customer records for one loyalty card and lets the user add points, subtract points or
 * change a card number on the focused row. GetFilteredItems queries the server facade using three
 * inputs: the first card loaded in the constructor, the customer picked in the ClienteSelctionEdit
 * filter and the optional points range. It also writes that card's points total into two labels.
 * Each editing handler needs a focused grid row, then an authorization dialog whose result is
 * saved, then an input popup, and only then calls the facade. Point changes patch the in-memory
 * row and refresh the grid, while a card-number change reruns the whole search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Entities;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Commons.UI.Properties;
using IPoint.Server.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.Misc;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Properties;
using DevExpress.Xpf.Editors;
using IPoint.Common.BL;
using DevExpress.Xpf.Bars;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for FidelizacionClienteSelection.xaml
    /// </summary>
    public partial class FidelizacionClienteSelection : SingletonEntitySelectionWindow<FidelizacionCliente, FidelizacionClienteSelection>
    {
        // Referencia al usercontrol del filtro de clientes
        private ClienteSelctionEdit ClienteSel;

        /// <summary>
        /// Filled once in the constructor from the facade; only its first element is used, as the
        /// card being searched.
        /// </summary>
        public List<TarjetaFidelizacion> TarjetasFidelizacion { get; set; }

        /// <summary>
        /// Card whose records GetFilteredItems lists; it is null when the facade returned no cards,
        /// and searches then yield an empty list.
        /// </summary>
        public TarjetaFidelizacion TarjetaFidelizacion { get; set; }

        public ClienteRetail Cliente { get; set; }

        /// <summary>
        /// Optional bound handed unchanged to GetFidelizacionesClientes, together with PuntosHasta.
        /// </summary>
        public decimal? PuntosDesde { get; set; }

        public decimal? PuntosHasta { get; set; }


        /// <summary>
        /// Cards are loaded before InitializeComponent runs; the grid is read-only (AllowEdit
        /// false) and the new-entity control is hidden.
        /// </summary>
        protected FidelizacionClienteSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            TarjetasFidelizacion = Facade.GetAllEmptyObject<TarjetaFidelizacion>();
            TarjetaFidelizacion = TarjetasFidelizacion.FirstOrDefault();

            this.InitializeComponent();

            this.AllowEdit = false;
            this.ShowNewEntityControl = false;
        }

        /// <summary>
        /// Parameterless constructor with no app and single-selection mode.
        /// </summary>
        public FidelizacionClienteSelection()
            : this(null, SelectionType.Single)
        {
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            //Cargar datos
            // No loyalty card defined yet: nothing to list.
            if (TarjetaFidelizacion == null) return new List<EntitySelectionData>();
            // Item1 of the returned tuple holds the rows and Item2 the aggregate points shown
            // below. The customer filter is read from the control captured in ClienteSel_Loaded,
            // so that handler must have run before a search.
            var dataTuple = (Facade as ServerFacade).GetFidelizacionesClientes(TarjetaFidelizacion.GetEntityID(), ClienteSel.ClienteRetail.GetEntityID(), PuntosDesde, PuntosHasta);

            // Mostrar informacion agregada de puntos
            this.LblTotalPuntosText.Text = String.Format("Total de Puntos de la tarjeta ", new object[] { });
            // The total gets group separators and up to two decimals: in a culture with comma
            // grouping, 12345.5 prints as 12,345.5 after the quoted card name. A total of zero
            // prints nothing after the colon, because every placeholder is #.
            this.LblTotalPuntos.Text = String.Format("'{0}': {1:#,#.##}", TarjetaFidelizacion.Nombre, dataTuple.Item2);

            // Cast needs each item returned by the server to already be an EntitySelectionData;
            // any other item throws InvalidCastException.
            return dataTuple.Item1.Cast<EntitySelectionData>().ToList();
        }

        /// <summary>
        /// Maps one FidelizacionCliente to its grid row: ID, card number, points, and the
        /// customer's full name, or null when the record has no customer.
        /// </summary>
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            FidelizacionCliente fidCliente = entity as FidelizacionCliente;
            FidelizacionClienteSelectionData selectionData = new FidelizacionClienteSelectionData();
            
            selectionData.ID = fidCliente.IDFidelizacionCliente;
            selectionData.Cliente = fidCliente.ClienteRetail != null
                ? fidCliente.ClienteRetail.NombreApellido
                : null;
            selectionData.NumeroTarjeta = fidCliente.Numero;
            selectionData.Puntos = fidCliente.Puntos;

            return selectionData;
        }

        /// <summary>
        /// The control is captured only on its first Loaded event; later Loaded events do nothing
        /// because ClienteSel is already set. Because of this, the Opened handler is attached once,
        /// and each opening of the window reinitializes the control exactly once rather than
        /// stacking handlers.
        /// </summary>
        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Solo inicializar una vez
                if (this.ClienteSel == null)
                {
                    this.ClienteSel = sender as ClienteSelctionEdit;
                    // Restricts the customer types the filter offers to these two values before
                    // Init runs.
                    this.ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Todos, TipoCliente.Registrados };

                    // Inicializar el control
                    this.ClienteSel.Init(this);
                    
                    //Recargar el control cuando se muestra esta ventana
                    this.Opened += (a, b) => this.ClienteSel.Init(this);
                  }  
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        
        #region Handlers
        /// <summary>
        /// Asks for a numeric amount of points and required observations, and returns (points,
        /// observations) when the dialog is accepted or null when it is cancelled. The add flag
        /// changes only the title and label, so the amount carries no sign; callers decide whether
        /// to add or subtract it.
        /// </summary>
        private Tuple<decimal?, string> ShowAddRemovePopup(bool add, WaitCursorHelper wait)
        {
            string titulo = (add) ? "Agregar puntos" : "Restar puntos";
            string labelMsj = (add) ? "Agregar " : "Quitar ";
            
            var msgPopup = new MessageInputPopup(titulo);
            // The label text doubles as the field key read back below, so both must stay in step.
            var campoPuntos = labelMsj + "Puntos:";
            msgPopup.AddTextField(campoPuntos, titulo, true, MaskType.Numeric, "N", 0m);
            msgPopup.AddDescripcionField("Observaciones", "Observaciones", true);

            if (msgPopup.ShowWindowDialog(wait) == true)
            {
                // The direct cast expects the field to return a boxed decimal, matching the 0m
                // default it was created with.
                var puntos = (decimal)msgPopup.GetFieldValue(campoPuntos);
                var observaciones = (string)msgPopup.GetFieldValue("Observaciones");
                return new Tuple<decimal?, string>(puntos, observaciones);
            }
            else {
                return null;
            }// Fin dialog true

        }
       

        /// <summary>
        /// Adds points to the focused record once authorization is granted and the popup is
        /// accepted. The server call and the local row use the same amount: a row at 100 with 25
        /// entered becomes 125 without a reload. RefreshGridData still runs when authorization or
        /// the popup is cancelled, but not when no row is focused, because that return leaves the
        /// try block early.
        /// </summary>
        private void bAddPointsTarFid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var focusRowData = EntitySelectionControl.GridData.GetFocusedRow() as FidelizacionClienteSelectionData;
                    if (focusRowData == null) return;

                    // Mostrar ventana para autorizacion de acciones
                    if (ShowAuthorizationWindowForTarjPuntosUpdate(focusRowData))
                    {
                        var ret = ShowAddRemovePopup(true, wait);
                        if (ret != null && ret.Item1.HasValue)
                        {
                            // Agregar puntos al cliente
                            Facade.MovimientoFidelizacionManual(new EntityID<FidelizacionCliente>(focusRowData.ID), ret.Item1.Value, true, ret.Item2);
                            // Agregar la cantidad de puntos a la entidad instanciada
                            focusRowData.Puntos = focusRowData.Puntos + ret.Item1.Value;
                        }
                    }// Fin autorizacion
                }// Fin waitCursor
                // Actualizar totales
                this.RefreshGridData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Subtracts points in the same sequence as adding, after a balance check. A row at 100
        /// with 30 entered passes and ends at 70. With 130 entered the result would be -30, so a
        /// BusinessException goes to ExceptionHandler: neither the server nor the row changes, and
        /// the grid refresh is skipped.
        /// </summary>
        private void bRemovePointsTarFid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var focusRowData = EntitySelectionControl.GridData.GetFocusedRow() as FidelizacionClienteSelectionData;
                    if (focusRowData == null) return;

                    // Mostrar ventana para autorizacion de acciones
                    if (ShowAuthorizationWindowForTarjPuntosUpdate(focusRowData))
                    {
                        var ret = ShowAddRemovePopup(false, wait);
                        if (ret != null && ret.Item1.HasValue)
                        {
                            // No pueden quedar puntos negativos
                            if (focusRowData.Puntos - ret.Item1 >= 0)
                            {
                                // Restar puntos al cliente
                                Facade.MovimientoFidelizacionManual(new EntityID<FidelizacionCliente>(focusRowData.ID), ret.Item1.Value, false, ret.Item2);
                                // Restar la cantidad de puntos a la entidad instanciada
                                focusRowData.Puntos -= ret.Item1.Value;
                            }
                            else
                            {
                                throw new BusinessException("La cantidad total de puntos no puede ser negativo");
                            }
                        }
                    }// Fin autorizacion
                }// Fin waitCursor
                // Actualizar totales
                this.RefreshGridData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        

        /// <summary>
        /// Changes the focused record's card number after authorization, using a popup prefilled
        /// with the current number. Accepting an unchanged number returns before any server call.
        /// UpdateNumeroTarjetaFidelizacion receives the old and new numbers, and ExecuteSearch then
        /// reloads all rows instead of patching the focused one.
        /// </summary>
        private void bEditNumeroTarjeta_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var focusRowData = EntitySelectionControl.GridData.GetFocusedRow() as FidelizacionClienteSelectionData;
                    if (focusRowData == null) return;

                    // Mostrar ventana para autorizacion de acciones
                    if (ShowAuthorizationWindowForTarjNumeroUpdate(focusRowData))
                    {
                        // Definir titulos
                        string titulo = "Actualizar Número de Tarj. Fidelización";
                        var msgPopup = new MessageInputPopup(titulo);
                        msgPopup.AddTextField("Tarj. Fidelizacion", "Nuevo número", true, MaskType.Numeric, "N0", focusRowData.NumeroTarjeta);

                        //Mostrar ventana para editar la tarjeta de fidelizacion
                        if (msgPopup.ShowWindowDialog(wait) == true)
                        {
                            // The field, formatted N0, is cast straight to long, so the popup must
                            // hand back a boxed long.
                            long numeroTarjeta = (long)msgPopup.GetFieldValue("Tarj. Fidelizacion");
                            //No han habido cambios en el numero de la tarjeta
                            if (focusRowData.NumeroTarjeta == numeroTarjeta) return;

                            //Actualizar numero de tarjeta de fidelizacion
                            Facade.UpdateNumeroTarjetaFidelizacion(focusRowData.NumeroTarjeta, numeroTarjeta);
                            //Recargar tabla
                            this.ExecuteSearch(wait);
                        }
                    }
                }// Fin waitCursor
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Builds an authorization dialog tied to this record's ID and the
        /// MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE security function, using the points-editing
        /// labels.
        /// </summary>
        private bool ShowAuthorizationWindowForTarjPuntosUpdate(FidelizacionClienteSelectionData fid)
        {
            //Autorizacion- se verifica que el usuario logueado pueda continuar con la accion correspondiente
            var autorizacionWindow = new AutorizacionWindow(App, ContainerWindow, typeof(FidelizacionCliente), fid.ID,
                Labels.FidelizacionClientes_EditPuntos,
                Labels.FidelizacionCliente_AutorizacionDenied, "", _QueryHelper, true,
                new string[] { FuncionesSeguridadCodes.MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE });

            return ShowAuthorizationWindow(autorizacionWindow);
        }

        /// <summary>
        /// Same as the points check, but with the card-number labels; it requests the same security
        /// function code.
        /// </summary>
        private bool ShowAuthorizationWindowForTarjNumeroUpdate(FidelizacionClienteSelectionData fid)
        {
            //Autorizacion- se verifica que el usuario logueado pueda continuar con la accion correspondiente
            var autorizacionWindow = new AutorizacionWindow(App, ContainerWindow, typeof(FidelizacionCliente), fid.ID,
                Labels.FidelizacionClientes_EditTarjetaNumero,
                Labels.FidelizacionCliente_EditTarjetaNumero_AutorizacionDenied, "", _QueryHelper, true,
                new string[] { FuncionesSeguridadCodes.MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE });

            return ShowAuthorizationWindow(autorizacionWindow);
        }

        /// <summary>
        /// The granted authorization is saved before success is reported, so it stays recorded even
        /// if the user then cancels the input popup that follows.
        /// </summary>
        private bool ShowAuthorizationWindow(AutorizacionWindow autorizacionWindow)
        {
            if (autorizacionWindow.ShowWindowDialog() == true)
            {
                Facade.SaveAutorizacion(autorizacionWindow.Autorizacion);
                return true;
            }
            return false;
        }
        #endregion
    }
}
