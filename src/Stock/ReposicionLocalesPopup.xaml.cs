using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BeldeVik.Stock
{
    /// <summary>
    /// Lógica de interacción para ReposicionLocalesPopup.xaml
    /// </summary>
    public partial class ReposicionLocalesPopup : Window
    {
        /// <summary>
        /// Retorno con datos de sugerencia de Reposición
        /// </summary>
        public SugerenciaReposicion Retorno;

        /// <summary>
        /// Origenes
        /// </summary>
        public List<SucursalesPtajes> SucursalesPtajesSource { get; set; }
            
        /// <summary>
        /// Orígenes dias venta
        /// </summary>
        public List<SucursalesPtajes> SucursalesDiasSource { get; set; }
        /// <summary>
        /// Tipo de reposición
        /// </summary>
        public TipoRepo TipoReposicion { get; set; }
        /// <summary>
        /// Limitar StockMax por sucursal (en porcentaje a reponer) [45/2/9 tema SugerenciaPorDistribucion]
        /// </summary>
        public bool LimitarStockMaxSucursal { get; set;  } = false;

        /// <summary>
        /// Only StockEQ, StockMax and PtajeEQ are ever assigned here; PtajeMax needs RbPtajeMax on
        /// the priority tab.
        /// </summary>
        public enum TipoRepo
        {
            StockMax, //StockMax = stock máximo
            StockEQ, //StockEq = stock equitativo
            PtajeMax,
            PtajeEQ //PtajeEQ = prioridad equitativa

        }

        public ReposicionLocalesPopup(List<Sucursal> sucursales)
        {
            // Set before InitializeComponent so the grid bindings to SucursalesPtajesSource and
            // SucursalesDiasSource resolve against this window.
            DataContext = this;

            double sumrg = 0;

            int sucls = sucursales.Count; //este pop up se usa para la repo L a L y CD a L / por lo cual tengo un solo origen

            if (sucls > 0)
            {
                // Starts at 1 and is incremented before use, so the first branch gets Orden 2, not
                // 1.
                var i = 1;
                SucursalesPtajesSource = new List<SucursalesPtajes>(sucls);
                SucursalesDiasSource = new List<SucursalesPtajes>(sucls);

                // Integer division, so the split is whole percents and the leftover becomes the
                // reserve; with 3 branches each gets 33 and 100 - 99 = 1 goes to txtReservar. An
                // empty list skips this block, so both sources stay null and the reserve stays 0.
                var per = 100 / sucls;
                foreach (var sc in sucursales)
                {
                    i++;
                    SucursalesPtajesSource.Add(new SucursalesPtajes() { SucursalID = sc.ID, SucursalNombre = sc.Nombre, Orden = i, Ptaje = per });
                    // The days grid reuses SucursalesPtajes, with Ptaje holding days of sales
                    // rather than a percentage, so it starts at 0 instead of the even split.
                    SucursalesDiasSource.Add(new SucursalesPtajes() { SucursalID = sc.ID, SucursalNombre = sc.Nombre, Orden = i, Ptaje = 0 });

                }

                sumrg = 100 - (per * sucls);

            }

            // The named controls are null until this runs, so the reserve, dates and group
            // visibility can only be set after it.
            InitializeComponent();

            txtReservar.EditValue = sumrg;
            // Default sales window runs from two months back through tomorrow, so today's sales
            // are inside the range.
            fDesde.DateTime = DateTime.Today.AddMonths(-2);
            fHasta.DateTime = DateTime.Today.AddDays(1);

            // Called by hand because the Selected event does not fire for the initial selection;
            // with RbStockConfig selected at start, this collapses GroupDias.
            RbStockDiasVenta_Selected(null,null);
        }


        /// <summary>
        /// Sugerencia Reposición a retornar
        /// </summary>
        public class SugerenciaReposicion
        {
            /// <summary>
            /// Algoritmos disponibles de sugerencia de abastecimiento
            /// </summary>
            public enum AlgoritmoAbastecimiento
            {
                //Usar configuración de stock seteada en cada sucursal
                ALGORITMO_ABASTECIMIENTO_UTILIZAR_CONFIG_STOCK,
                //Asegurar X dias de venta
                ALGORITMO_ABASTECIMIENTO_ASEGURAR_DIAS_VENTA,
                //Llevar que X cantidad pase a los usuarios.
                ALGORITMO_ABASTECIMIENTO_LLEVAR_PORCENTAJE_INDICADO_SUCURSAL
            }
            /// <summary>
            /// Algoritmo de Sugerencia seleccionado
            /// </summary>
            public AlgoritmoAbastecimiento Algoritmo { get; set; }
            /// <summary>
            /// Formas de abastecer al local si el stock es insuficiente
            /// </summary>
            public enum FormaAbastecer
            {
                //Lleva mercadería en orden de prioridad" (Us: primero llenar hasta Max primer suc, luego X prioridad, etc. )
                FORMA_ABASTECER_LLEVAR_MAXIMO_EN_ORDEN,
                //Reparte equitativamente. Si el local no se llena con el equitativo, se pasa al siguiendo en prioridad
                FORMA_ABASTECER_REPARTIR_EQUITATIVAMENTE
            }
            /// <summary>
            /// Forma de abastecer al local seleccionado
            /// </summary>
            public FormaAbastecer Forma { get; set; }
            /// <summary>
            /// Utilizar el stock disponible de la sucursal origen para sugerir a repartir? o Me dá igual, que complete
            /// </summary>
            public bool UtilizarStockDisponibleOrigen { get; set; }
            /// <summary>
            /// Detalle Algoritmo ALGORITMO_ASEGURAR_DIAS_VENTA
            /// </summary>
            public AbastecimientoPorDiasVenta AbastecimientoDiasVenta { get; set; }
            public class AbastecimientoPorDiasVenta
            {
                /// <summary>
                /// Días de validez en origen
                /// </summary>
                public int DiasReservaOrigen { get; set; }
                /// <summary>
                /// Desde la fecha
                /// </summary>
                public DateTime FechaDesde { get; set; }
                /// <summary>
                /// Hasta la Fecha
                /// </summary>
                public DateTime FechaHasta { get; set; }

                /// <summary>
                /// Sucursales- Reserva/Días Venta
                /// </summary>
                public List<SucursalesPtajes> SucursalesDias { get; set; }
            }
            /// <summary>
            /// Detalle Algoritmo ALGORITMO_REPARTIR_X_TANTO_X_CANTIDAD
            /// </summary>
            public AbastecimientoPorPorcentaje AbastecimientoPorcentaje { get; set; }
            public class AbastecimientoPorPorcentaje
            {
                /// <summary>
                /// Cantidad reservada
                /// </summary>
                public double PorcentajeReservaOrigen { get; set; }
                /// <summary>
                /// Enviar además, el máximo por sucursal. Si se deja vacío, se enviará el máximo configurado en la sucursal.
                /// </summary>
                public bool LimitarStockMaximoPorSucursal { get; set; }
                /// <summary>
                /// Enum que informa si repartir el restante en Origen o en la Sucursal
                /// </summary>
                public RepartirResto Resto { get; set; }
                /// <summary>
                /// Sucursales seleccionadas con porcentaje
                /// </summary>
                public List<SucursalesPtajes> SucursalesPorcentaje { get; set; }
            }

            /// <summary>
            /// NO_APLICA is used whenever a reserve is set, since the leftover then stays in that
            /// reserve.
            /// </summary>
            public enum RepartirResto
            {
                REPARTIR_RESTO_NO_APLICA,
                REPARTIR_RESTO_ORIGEN,
                REPARTIR_RESTO_PRIMER_SUCURSAL
            }
        }
        /// <summary>
        /// One row per branch. Ptaje holds a percentage in the percentage grid and a day count in
        /// the days grid.
        /// </summary>
        public class SucursalesPtajes
        {
            public int Orden { get; set; }
            public string SucursalNombre { get; set; }
            public long SucursalID { get; set; }
            public double Ptaje { get; set; }
        }
        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the percentage algorithm checks the total; the other algorithms accept
                // whatever the grid holds.
                if (RbPtajeMax.IsSelected)
                {
                    var sum = SumarPtajesGrilla();

                    // The "as double?" cast gives null when EditValue is not a double, and the
                    // null then counts as 0 in the sum below.
                    var txtsum = txtReservar.EditValue as double?;
                                                                //reservar + Σ ptajes/Ʃ%: no mayor ni menor a 100 //100% o 1.00 no juego con numeros muy chicos en bases de datos, asi que va en 100

                    var sumfinal = sum + (double)(txtsum ?? 0);
                    // Totals strictly between 99 and 101 count as 100, so rounding leftovers such
                    // as 3 × 33.33 + 0 = 99.99 still pass, while exactly 99 or 101 is rejected.
                    if (sumfinal > 99 && sumfinal < 101) sumfinal = 100; //si esta entre 99 y 101 lo llevamos al 100%

                    if (sumfinal != 100) { MessageHandler.ShowErrorMessage(this, "El total debe ser 100%"); return; }
                }

                // TipoReposicion is set from the selected tab, but both tabs test the RbPtaje*
                // items; RbPtajeMax lives on the stock tab, so on tabPtaje only RbPtajeEq can
                // normally match.
                if (tabControl.SelectedItem == tabPtaje) //Otorgar Prioridad
                {
                    if (RbPtajeEq.IsSelected) TipoReposicion = TipoRepo.PtajeEQ;

                    else if (RbPtajeMax.IsSelected) TipoReposicion = TipoRepo.PtajeMax;                   
                }
                else if (tabControl.SelectedItem == tabStock)//Reservar Stock
                {
                    
                    if (RbPtajeEq.IsSelected) TipoReposicion = TipoRepo.StockEQ;

                    else if (RbPtajeMax.IsSelected) TipoReposicion = TipoRepo.StockMax;
                }
                else if (tabControl.SelectedItem == tabReglas)//Por reglas
                {
                    // The rules tab returns false and builds no Retorno, so the caller gets a
                    // cancelled dialog.
                    MessageBox.Show("Funcionalidad en estado <<BETA>>");
                    DialogResult = false;
                    return;
                }

                // Retorno is only built on acceptance; after cancel or a failed check it keeps its
                // previous value, null on a fresh dialog.
                LoadReturnValues();
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private double SumarPtajesGrilla()
        {
            if (SucursalesPtajesSource == null) return 0;
            // Only the percentage grid is summed; the reserve is added by the caller.
            return SucursalesPtajesSource.Sum(x => x.Ptaje);
        }

        private void PART_Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Con las teclas de signos abro la calculadora
            if (e.Key == Key.LeftShift) return;
            // An operator key typed in the cell opens the calculator popup so the expression can
            // be entered there.
            if (e.Key == Key.Add || e.Key == Key.OemPlus || e.Key == Key.Multiply
                || e.Key == Key.OemMinus || e.Key == Key.Subtract
                || e.Key == Key.Divide)
            {
                var ed = sender as DevExpress.Xpf.Editors.PopupCalcEdit;
                ed.ShowPopup();
            }
        }
        private void OnPopupOpened(object sender, RoutedEventArgs e)
        {
            var popupContentOwner = sender as DevExpress.Xpf.Editors.IPopupContentOwner;
            var contentControl = popupContentOwner.Child as DevExpress.Xpf.Editors.Popups.PopupContentControl;
            // A handler is attached every time the popup opens, so after several openings Enter
            // runs the close more than once.
            contentControl.KeyUp += new KeyEventHandler(popupContent_KeyUp);
        }
        void popupContent_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                OnEnterClick();
        }
        private void OnEnterClick()
        {
            // Deferred through the dispatcher so the popup closes after the key event has finished
            // being handled.
            this.Dispatcher.BeginInvoke(new Action(() => CloseGridPopup()));
        }
        private void CloseGridPopup()
        {
            // Assumes the active editor of the percentage grid is the PopupCalcEdit that raised
            // the popup.
            var editor = GridPtajes.View.ActiveEditor as DevExpress.Xpf.Editors.PopupCalcEdit;
            editor.ClosePopup();
        }

        private void RbStockDiasVenta_Selected(object sender, RoutedEventArgs e)
        {
            // Shared by both Selected and Unselected, so the group follows the current IsSelected
            // state either way.
            GroupDias.Visibility = RbStockDiasVenta.IsSelected ? Visibility.Visible : Visibility.Collapsed;

        }

        private void RbPtajeMax_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                GroupDistribucion.Visibility = Visibility.Visible;
                // The percentage algorithm forces "maximum in priority order", turns on use of the
                // source stock and locks the supply-method list.
                RbStockMax.IsSelected = true;
                ChkUtilizarStockSucursalOrigen.IsChecked = true;
                rbtLstFormaAbastecer.IsEnabled = false;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RbPtajeMax_Unselected(object sender, RoutedEventArgs e)
        {
            try
            {
                GroupDistribucion.Visibility = Visibility.Collapsed;
                // Only re-enables the list; the forced choice of RbStockMax and the checked box
                // stay as they were.
                rbtLstFormaAbastecer.IsEnabled = true;

            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkUtilizarStockSucursalOrigen_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LayGrpPorcentajeReservaOrigen.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkUtilizarStockSucursalOrigen_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LayGrpPorcentajeReservaOrigen.Visibility = Visibility.Collapsed;
                // Hiding the reserve also zeroes it, so a hidden value can never be added to the
                // 100% total.
                txtReservar.EditValue = 0d;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RbStockEq_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                // Equal sharing requires using the source stock, so the box is checked and locked
                // while this option is selected.
                ChkUtilizarStockSucursalOrigen.IsChecked = true;
                ChkUtilizarStockSucursalOrigen.IsEnabled = false;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RbStockEq_Unselected(object sender, RoutedEventArgs e)
        {
            try
            {
                ChkUtilizarStockSucursalOrigen.IsEnabled = true;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LoadReturnValues()
        {
            this.Retorno = new SugerenciaReposicion();

            if (RbStockConfig.IsSelected) //Config
            {
                this.Retorno.Algoritmo = SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_UTILIZAR_CONFIG_STOCK;
            }
            else if (RbStockDiasVenta.IsSelected) //DV
            {
                this.Retorno.Algoritmo = SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_ASEGURAR_DIAS_VENTA;
                this.Retorno.AbastecimientoDiasVenta = new SugerenciaReposicion.AbastecimientoPorDiasVenta();

                var dias = 0;
                // TryParse leaves dias at 0 when the text is not an integer; a null EditValue
                // would throw on ToString.
                int.TryParse(txtReservarDiasDeVenta.EditValue.ToString(), out dias);
                this.Retorno.AbastecimientoDiasVenta.DiasReservaOrigen = dias;

                // The range is widened to the start of the first day and the end of the last, so
                // both end days are fully included.
                this.Retorno.AbastecimientoDiasVenta.FechaDesde = IPoint.Commons.Utils.DateTimeUtil.GetDateFloor(fDesde.DateTime);
                this.Retorno.AbastecimientoDiasVenta.FechaHasta = IPoint.Commons.Utils.DateTimeUtil.GetDateCeiling(fHasta.DateTime);

                // The grid list itself is returned, not a copy, so later edits to the grid show up
                // in Retorno.
                this.Retorno.AbastecimientoDiasVenta.SucursalesDias = SucursalesDiasSource;
            }
            else if (RbPtajeMax.IsSelected) //Ptaje
            {
                this.Retorno.Algoritmo = SugerenciaReposicion.AlgoritmoAbastecimiento.ALGORITMO_ABASTECIMIENTO_LLEVAR_PORCENTAJE_INDICADO_SUCURSAL;
                this.Retorno.AbastecimientoPorcentaje = new SugerenciaReposicion.AbastecimientoPorPorcentaje();

                // Direct unboxing throws if EditValue is not a boxed double; the exception then
                // goes to the handler in BtnAccept_Click.
                this.Retorno.AbastecimientoPorcentaje.PorcentajeReservaOrigen = (double)txtReservar.EditValue;
                // A null (indeterminate) check state counts as false.
                this.Retorno.AbastecimientoPorcentaje.LimitarStockMaximoPorSucursal = ChkBoxLimitarMaxPorSucursal.IsChecked.HasValue ? ChkBoxLimitarMaxPorSucursal.IsChecked.Value : false;


                this.Retorno.AbastecimientoPorcentaje.SucursalesPorcentaje = SucursalesPtajesSource;

                // Exact comparison; only a reserve of exactly 0 asks where the rounding leftover
                // goes. If neither radio is selected, Resto keeps its default,
                // REPARTIR_RESTO_NO_APLICA.
                if (this.Retorno.AbastecimientoPorcentaje.PorcentajeReservaOrigen == 0)//Si NO reservo, debo saber si el resto se lo aplico al Origen primero, o a la primer sucursal de la llista
                {
                    if (RbOrigen.IsSelected)
                        this.Retorno.AbastecimientoPorcentaje.Resto = SugerenciaReposicion.RepartirResto.REPARTIR_RESTO_ORIGEN;
                    else if (RbSucursal.IsSelected)
                        this.Retorno.AbastecimientoPorcentaje.Resto = SugerenciaReposicion.RepartirResto.REPARTIR_RESTO_PRIMER_SUCURSAL;
                }
                else //Si reservo el resto no me interesa
                    this.Retorno.AbastecimientoPorcentaje.Resto = SugerenciaReposicion.RepartirResto.REPARTIR_RESTO_NO_APLICA;
            }

            //Forma de abastecer
            if (RbStockMax.IsSelected)
            {
                this.Retorno.Forma = SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_LLEVAR_MAXIMO_EN_ORDEN;
            }
            else if (RbStockEq.IsSelected)
            {
                this.Retorno.Forma = SugerenciaReposicion.FormaAbastecer.FORMA_ABASTECER_REPARTIR_EQUITATIVAMENTE;
            }

            //check para usar stock de origen como parte del abastecimento, todos los algoritmos lo utilizan.
            this.Retorno.UtilizarStockDisponibleOrigen = ChkUtilizarStockSucursalOrigen.IsChecked.HasValue ? ChkUtilizarStockSucursalOrigen.IsChecked.Value : false;


        }

        private void TableView_ValidateRow(object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                // Only warns when the total goes over 100; the row is still accepted, and the
                // exact total is enforced on Accept.
                if (SucursalesPtajesSource != null && SucursalesPtajesSource.Sum(x => x.Ptaje) > 100)
                {
                    MessageHandler.ShowErrorMessage(this, "El total debe ser 100%");
                }
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
