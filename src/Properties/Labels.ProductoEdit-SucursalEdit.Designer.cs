namespace BeldeVik.Properties {
    public partial class Labels {

        public static string ProductoEdit_DescripcionAbreviada {
            get {
                return ResourceManager.GetString("ProductoEdit_DescripcionAbreviada", resourceCulture);
            }
        }

        public static string ProductoEdit_PreciosArts_IVAIncluido {
            get {
                return ResourceManager.GetString("ProductoEdit_PreciosArts_IVAIncluido", resourceCulture);
            }
        }
        
        public static string ProductoEdit_PreciosArts_ListasMostrar {
            get {
                return ResourceManager.GetString("ProductoEdit_PreciosArts_ListasMostrar", resourceCulture);
            }
        }
        
        public static string ProductoEdit_PreciosNotSaved {
            get {
                return ResourceManager.GetString("ProductoEdit_PreciosNotSaved", resourceCulture);
            }
        }
        
        public static string ProductoEdit_RecostearFacturas_Confirmacion {
            get {
                return ResourceManager.GetString("ProductoEdit_RecostearFacturas_Confirmacion", resourceCulture);
            }
        }
        
        public static string ProductoEdit_RecostearFacturas_ProductoSinCosto {
            get {
                return ResourceManager.GetString("ProductoEdit_RecostearFacturas_ProductoSinCosto", resourceCulture);
            }
        }
        
        public static string ProductoEdit_RemoveCreatedSKU {
            get {
                return ResourceManager.GetString("ProductoEdit_RemoveCreatedSKU", resourceCulture);
            }
        }
        
        public static string ProductoEdit_SeleccionUnidadGestion_Title {
            get {
                return ResourceManager.GetString("ProductoEdit_SeleccionUnidadGestion_Title", resourceCulture);
            }
        }
        
        public static string ProductoEdit_SelectSucursales {
            get {
                return ResourceManager.GetString("ProductoEdit_SelectSucursales", resourceCulture);
            }
        }
        
        public static string ProductoEdit_SKUCurvaTallesHeader {
            get {
                return ResourceManager.GetString("ProductoEdit_SKUCurvaTallesHeader", resourceCulture);
            }
        }
        
        public static string ProductoEdit_SKUsCurvaTallesTab {
            get {
                return ResourceManager.GetString("ProductoEdit_SKUsCurvaTallesTab", resourceCulture);
            }
        }
        
        public static string ProductoEdit_Title {
            get {
                return ResourceManager.GetString("ProductoEdit_Title", resourceCulture);
            }
        }
        
        public static string ProductoEdit_ToolTip_ModificarCodigoInterno {
            get {
                return ResourceManager.GetString("ProductoEdit_ToolTip_ModificarCodigoInterno", resourceCulture);
            }
        }

        public static string ProductoEdit_ToolTip_ModificarUnidadGestion {
            get {
                return ResourceManager.GetString("ProductoEdit_ToolTip_ModificarUnidadGestion", resourceCulture);
            }
        }
        
        public static string ProductoEdito_ConfirmacionCambioCodigoInterno {
            get {
                return ResourceManager.GetString("ProductoEdito_ConfirmacionCambioCodigoInterno", resourceCulture);
            }
        }
        
        public static string ProductoEmpresaFoto_Title {
            get {
                return ResourceManager.GetString("ProductoEmpresaFoto_Title", resourceCulture);
            }
        }
        
        public static string ProductoFilter_SKU_Property_Codigo {
            get {
                return ResourceManager.GetString("ProductoFilter_SKU_Property_Codigo", resourceCulture);
            }
        }

        public static string ProductoFilter_SKU_Property_Nombre {
            get {
                return ResourceManager.GetString("ProductoFilter_SKU_Property_Nombre", resourceCulture);
            }
        }
        
        public static string Propiedad_Borrar {
            get {
                return ResourceManager.GetString("Propiedad_Borrar", resourceCulture);
            }
        }
        
        public static string Propiedad_Empty {
            get {
                return ResourceManager.GetString("Propiedad_Empty", resourceCulture);
            }
        }

        public static string PropiedadesProducto_Title {
            get {
                return ResourceManager.GetString("PropiedadesProducto_Title", resourceCulture);
            }
        }
        
        public static string PropiedadesProductoEdit_ImportData {
            get {
                return ResourceManager.GetString("PropiedadesProductoEdit_ImportData", resourceCulture);
            }
        }

        public static string PropiedadesSKU_Title {
            get {
                return ResourceManager.GetString("PropiedadesSKU_Title", resourceCulture);
            }
        }

        public static string ProveedorEdit_DatosDeFacturacion {
            get {
                return ResourceManager.GetString("ProveedorEdit_DatosDeFacturacion", resourceCulture);
            }
        }
        
        public static string ProveedorEdit_DatosGenerales {
            get {
                return ResourceManager.GetString("ProveedorEdit_DatosGenerales", resourceCulture);
            }
        }
        
        public static string ProveedorEdit_PersonaContacto {
            get {
                return ResourceManager.GetString("ProveedorEdit_PersonaContacto", resourceCulture);
            }
        }

        public static string ProveedorEdit_Title {
            get {
                return ResourceManager.GetString("ProveedorEdit_Title", resourceCulture);
            }
        }
        
        public static string ProveedorEdit_VerEstadoDeCuenta {
            get {
                return ResourceManager.GetString("ProveedorEdit_VerEstadoDeCuenta", resourceCulture);
            }
        }

        public static string RecalculoComisiones_Title {
            get {
                return ResourceManager.GetString("RecalculoComisiones_Title", resourceCulture);
            }
        }
        
        public static string RechazarMovHoldPopup_MovimientoAGenerar {
            get {
                return ResourceManager.GetString("RechazarMovHoldPopup_MovimientoAGenerar", resourceCulture);
            }
        }
        
        public static string RechazarMovHoldPopup_Title {
            get {
                return ResourceManager.GetString("RechazarMovHoldPopup_Title", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_AcceptSinPedidos {
            get {
                return ResourceManager.GetString("ReposicionLocales_AcceptSinPedidos", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_AgregarProductos {
            get {
                return ResourceManager.GetString("ReposicionLocales_AgregarProductos", resourceCulture);
            }
        }

        public static string ReposicionLocales_BtnPreviewPedido {
            get {
                return ResourceManager.GetString("ReposicionLocales_BtnPreviewPedido", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_BtnSugerirReposicion {
            get {
                return ResourceManager.GetString("ReposicionLocales_BtnSugerirReposicion", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CancelarMovimientos {
            get {
                return ResourceManager.GetString("ReposicionLocales_CancelarMovimientos", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CancelarUltimaSugerencia {
            get {
                return ResourceManager.GetString("ReposicionLocales_CancelarUltimaSugerencia", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CantARemitir {
            get {
                return ResourceManager.GetString("ReposicionLocales_CantARemitir", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CantDeposito {
            get {
                return ResourceManager.GetString("ReposicionLocales_CantDeposito", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CantPedida {
            get {
                return ResourceManager.GetString("ReposicionLocales_CantPedida", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CantReservada {
            get {
                return ResourceManager.GetString("ReposicionLocales_CantReservada", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_CargarSucursales {
            get {
                return ResourceManager.GetString("ReposicionLocales_CargarSucursales", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_ConsultarDeposito {
            get {
                return ResourceManager.GetString("ReposicionLocales_ConsultarDeposito", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_ConsultarTeorico {
            get {
                return ResourceManager.GetString("ReposicionLocales_ConsultarTeorico", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_DeshacerSugerencia {
            get {
                return ResourceManager.GetString("ReposicionLocales_DeshacerSugerencia", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_DuplicateSucursalesDestino {
            get {
                return ResourceManager.GetString("ReposicionLocales_DuplicateSucursalesDestino", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_EmptyProductos {
            get {
                return ResourceManager.GetString("ReposicionLocales_EmptyProductos", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_EmptySucursalesDestino {
            get {
                return ResourceManager.GetString("ReposicionLocales_EmptySucursalesDestino", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Enviar {
            get {
                return ResourceManager.GetString("ReposicionLocales_Enviar", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_EnviarRecibir {
            get {
                return ResourceManager.GetString("ReposicionLocales_EnviarRecibir", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_FechaInicioVenta {
            get {
                return ResourceManager.GetString("ReposicionLocales_FechaInicioVenta", resourceCulture);
            }
        }

        public static string ReposicionLocales_Filtros {
            get {
                return ResourceManager.GetString("ReposicionLocales_Filtros", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_GuardarMovimientos {
            get {
                return ResourceManager.GetString("ReposicionLocales_GuardarMovimientos", resourceCulture);
            }
        }

        public static string ReposicionLocales_GuardarSucursales {
            get {
                return ResourceManager.GetString("ReposicionLocales_GuardarSucursales", resourceCulture);
            }
        }

        public static string ReposicionLocales_Leyenda_Negativo {
            get {
                return ResourceManager.GetString("ReposicionLocales_Leyenda_Negativo", resourceCulture);
            }
        }

        public static string ReposicionLocales_Leyenda_SaldoMayorCero {
            get {
                return ResourceManager.GetString("ReposicionLocales_Leyenda_SaldoMayorCero", resourceCulture);
            }
        }

        public static string ReposicionLocales_Leyenda_SaldoMayorPuntoPedido {
            get {
                return ResourceManager.GetString("ReposicionLocales_Leyenda_SaldoMayorPuntoPedido", resourceCulture);
            }
        }

        public static string ReposicionLocales_Leyenda_SaldoMayorStockMax {
            get {
                return ResourceManager.GetString("ReposicionLocales_Leyenda_SaldoMayorStockMax", resourceCulture);
            }
        }

        public static string ReposicionLocales_Leyenda_SaldoMayorStockMin {
            get {
                return ResourceManager.GetString("ReposicionLocales_Leyenda_SaldoMayorStockMin", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_LimpiarMovimientos {
            get {
                return ResourceManager.GetString("ReposicionLocales_LimpiarMovimientos", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_MesesInventario {
            get {
                return ResourceManager.GetString("ReposicionLocales_MesesInventario", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_MostrarArtSinStock {
            get {
                return ResourceManager.GetString("ReposicionLocales_MostrarArtSinStock", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_PedidosGenerados {
            get {
                return ResourceManager.GetString("ReposicionLocales_PedidosGenerados", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Producto {
            get {
                return ResourceManager.GetString("ReposicionLocales_Producto", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Recibir {
            get {
                return ResourceManager.GetString("ReposicionLocales_Recibir", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_ReiniciarMovimientos {
            get {
                return ResourceManager.GetString("ReposicionLocales_ReiniciarMovimientos", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Saldo {
            get {
                return ResourceManager.GetString("ReposicionLocales_Saldo", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_SKU {
            get {
                return ResourceManager.GetString("ReposicionLocales_SKU", resourceCulture);
            }
        }

        public static string ReposicionLocales_Stock {
            get {
                return ResourceManager.GetString("ReposicionLocales_Stock", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Sucursal {
            get {
                return ResourceManager.GetString("ReposicionLocales_Sucursal", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_SucursalesDestino {
            get {
                return ResourceManager.GetString("ReposicionLocales_SucursalesDestino", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_SucursalOrigen {
            get {
                return ResourceManager.GetString("ReposicionLocales_SucursalOrigen", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_SucursalOrigenValue {
            get {
                return ResourceManager.GetString("ReposicionLocales_SucursalOrigenValue", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Title {
            get {
                return ResourceManager.GetString("ReposicionLocales_Title", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_UndoLastMove {
            get {
                return ResourceManager.GetString("ReposicionLocales_UndoLastMove", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_Venta {
            get {
                return ResourceManager.GetString("ReposicionLocales_Venta", resourceCulture);
            }
        }
        
        public static string ReposicionLocales_VerDetalleStockSucursal {
            get {
                return ResourceManager.GetString("ReposicionLocales_VerDetalleStockSucursal", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_AlgoritmoAbastecimiento {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_AlgoritmoAbastecimiento", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_AsegurarDiasVenta {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_AsegurarDiasVenta", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_DejarOrigen {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_DejarOrigen", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_DiasDeVenta {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_DiasDeVenta", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_DiasVentaDeseado {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_DiasVentaDeseado", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_DisponibleUsuariosBETA {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_DisponibleUsuariosBETA", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_Distribucion {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_Distribucion", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_EnviarSaldoPrimerSucursal {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_EnviarSaldoPrimerSucursal", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_FormaAbastecer {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_FormaAbastecer", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_LimitarMaxPorSucursal {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_LimitarMaxPorSucursal", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_LlevarPtajeMaximo {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_LlevarPtajeMaximo", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_LlevarStockMaximo {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_LlevarStockMaximo", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_PedidosMayoresCapacidadOrigen {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_PedidosMayoresCapacidadOrigen", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_PorcentajeEntrega {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_PorcentajeEntrega", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_PrimerSucursal {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_PrimerSucursal", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_Reglas {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_Reglas", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_RepartirPtajeEq {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_RepartirPtajeEq", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_RepartirResto {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_RepartirResto", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_RepartirStockEq {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_RepartirStockEq", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_ReservarEnOrigen {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_ReservarEnOrigen", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_ReservarOrigen {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_ReservarOrigen", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_Stock {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_Stock", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_Title {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_Title", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_UtilizarConfig {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_UtilizarConfig", resourceCulture);
            }
        }
        
        public static string ReposicionLocalesPopup_UtilizarStockSucursalOrigen {
            get {
                return ResourceManager.GetString("ReposicionLocalesPopup_UtilizarStockSucursalOrigen", resourceCulture);
            }
        }
        
        public static string RestartApp_ToApplyChanges {
            get {
                return ResourceManager.GetString("RestartApp_ToApplyChanges", resourceCulture);
            }
        }
        
        public static string RotacionStock_AcceptSinPedidos {
            get {
                return ResourceManager.GetString("RotacionStock_AcceptSinPedidos", resourceCulture);
            }
        }

        public static string RotacionStock_AgregarGrupoSucursales {
            get {
                return ResourceManager.GetString("RotacionStock_AgregarGrupoSucursales", resourceCulture);
            }
        }
        
        public static string RotacionStock_AnchoColumnas {
            get {
                return ResourceManager.GetString("RotacionStock_AnchoColumnas", resourceCulture);
            }
        }
        
        public static string RotacionStock_CancelarUltimoMovimiento {
            get {
                return ResourceManager.GetString("RotacionStock_CancelarUltimoMovimiento", resourceCulture);
            }
        }
        
        public static string RotacionStock_DragDropTip {
            get {
                return ResourceManager.GetString("RotacionStock_DragDropTip", resourceCulture);
            }
        }
        
        public static string RotacionStock_MesesInvCalculo {
            get {
                return ResourceManager.GetString("RotacionStock_MesesInvCalculo", resourceCulture);
            }
        }
        
        public static string RotacionStock_MesesInvMax {
            get {
                return ResourceManager.GetString("RotacionStock_MesesInvMax", resourceCulture);
            }
        }
        
        public static string RotacionStock_MesesInvMin {
            get {
                return ResourceManager.GetString("RotacionStock_MesesInvMin", resourceCulture);
            }
        }
        
        public static string RotacionStock_MostrarDetallesEnvio {
            get {
                return ResourceManager.GetString("RotacionStock_MostrarDetallesEnvio", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_CantidadMenorCero {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_CantidadMenorCero", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_CantidadSKUsMovimiento {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_CantidadSKUsMovimiento", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_CantidadTip {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_CantidadTip", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_SaldoInsuficiente {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_SaldoInsuficiente", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_SKU {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_SKU", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_StockEnDestino {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_StockEnDestino", resourceCulture);
            }
        }
        
        public static string RotacionStock_PopupMovimiento_StockEnOrigen {
            get {
                return ResourceManager.GetString("RotacionStock_PopupMovimiento_StockEnOrigen", resourceCulture);
            }
        }
        
        public static string RotacionStock_Sucursales {
            get {
                return ResourceManager.GetString("RotacionStock_Sucursales", resourceCulture);
            }
        }
        
        public static string RotacionStock_Title {
            get {
                return ResourceManager.GetString("RotacionStock_Title", resourceCulture);
            }
        }
        
        public static string RotacionStock_TokenBoxNullText {
            get {
                return ResourceManager.GetString("RotacionStock_TokenBoxNullText", resourceCulture);
            }
        }
        
        public static string RotacionStock_VentaDesde {
            get {
                return ResourceManager.GetString("RotacionStock_VentaDesde", resourceCulture);
            }
        }
        
        public static string RotacionStock_VentaHasta {
            get {
                return ResourceManager.GetString("RotacionStock_VentaHasta", resourceCulture);
            }
        }
        
        public static string RotacionSucursales_GrupoSucursalesLabel {
            get {
                return ResourceManager.GetString("RotacionSucursales_GrupoSucursalesLabel", resourceCulture);
            }
        }
        
        public static string RotacionSucursales_TokenBoxNullTextGrupoSucursales {
            get {
                return ResourceManager.GetString("RotacionSucursales_TokenBoxNullTextGrupoSucursales", resourceCulture);
            }
        }
        
        public static string SearchFilter {
            get {
                return ResourceManager.GetString("SearchFilter", resourceCulture);
            }
        }

        public static string SearchFilter_Contains {
            get {
                return ResourceManager.GetString("SearchFilter_Contains", resourceCulture);
            }
        }
        
        public static string SearchFilter_StartWith {
            get {
                return ResourceManager.GetString("SearchFilter_StartWith", resourceCulture);
            }
        }
        
        public static string SelectColumns {
            get {
                return ResourceManager.GetString("SelectColumns", resourceCulture);
            }
        }
        
        public static string SimulacionFacturas_Detail_Categorias {
            get {
                return ResourceManager.GetString("SimulacionFacturas_Detail_Categorias", resourceCulture);
            }
        }
        
        public static string SimulacionFacturas_Detail_PropiedadesLinea {
            get {
                return ResourceManager.GetString("SimulacionFacturas_Detail_PropiedadesLinea", resourceCulture);
            }
        }
        
        public static string SimulacionFacturas_Detail_PropiedadesProducto {
            get {
                return ResourceManager.GetString("SimulacionFacturas_Detail_PropiedadesProducto", resourceCulture);
            }
        }
        
        public static string SimulacionFacturas_PropiedadesFacturaHeaders {
            get {
                return ResourceManager.GetString("SimulacionFacturas_PropiedadesFacturaHeaders", resourceCulture);
            }
        }
        
        public static string SimulacionFacturas_Title {
            get {
                return ResourceManager.GetString("SimulacionFacturas_Title", resourceCulture);
            }
        }
        
        public static string SKUEmpresa_Bloqueado {
            get {
                return ResourceManager.GetString("SKUEmpresa_Bloqueado", resourceCulture);
            }
        }
        
        public static string StockActual {
            get {
                return ResourceManager.GetString("StockActual", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_CantidadAMover {
            get {
                return ResourceManager.GetString("StockMovimientoManual_CantidadAMover", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_Confirmar_ConSkusSinEncontrar {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Confirmar_ConSkusSinEncontrar", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_Confirmar_ImportarBorrandoMovAnteriores {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Confirmar_ImportarBorrandoMovAnteriores", resourceCulture);
            }
        }

        public static string StockMovimientoManual_DataImport_CodigosNotFound {
            get {
                return ResourceManager.GetString("StockMovimientoManual_DataImport_CodigosNotFound", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_DataImportFormatNotSelected {
            get {
                return ResourceManager.GetString("StockMovimientoManual_DataImportFormatNotSelected", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_DebeIngresarMovimientos {
            get {
                return ResourceManager.GetString("StockMovimientoManual_DebeIngresarMovimientos", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_FechaMovimiento {
            get {
                return ResourceManager.GetString("StockMovimientoManual_FechaMovimiento", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_Filtro {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Filtro", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_Movimiento {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Movimiento", resourceCulture);
            }
        }

        public static string StockMovimientoManual_SelUbicacion {
            get {
                return ResourceManager.GetString("StockMovimientoManual_SelUbicacion", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_SeRealizoCorrectamente {
            get {
                return ResourceManager.GetString("StockMovimientoManual_SeRealizoCorrectamente", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_TipAplicar {
            get {
                return ResourceManager.GetString("StockMovimientoManual_TipAplicar", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_Title {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Title", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_Transferencia_SeRealizoCorrectamente {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Transferencia_SeRealizoCorrectamente", resourceCulture);
            }
        }

        public static string StockMovimientoManual_Transferencia_UbicOrigenIgualDestino {
            get {
                return ResourceManager.GetString("StockMovimientoManual_Transferencia_UbicOrigenIgualDestino", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_TransferirA {
            get {
                return ResourceManager.GetString("StockMovimientoManual_TransferirA", resourceCulture);
            }
        }
        
        public static string StockMovimientoManual_VolverACeroConfirm {
            get {
                return ResourceManager.GetString("StockMovimientoManual_VolverACeroConfirm", resourceCulture);
            }
        }

        public static string SucursaEdit_ListaDePreciosSinEnvioSucursal {
            get {
                return ResourceManager.GetString("SucursaEdit_ListaDePreciosSinEnvioSucursal", resourceCulture);
            }
        }
        
        public static string SucursaEdit_ListasDePreciosSinEnvioSucursal {
            get {
                return ResourceManager.GetString("SucursaEdit_ListasDePreciosSinEnvioSucursal", resourceCulture);
            }
        }
        
        public static string SucursaEdit_YaExistePOS {
            get {
                return ResourceManager.GetString("SucursaEdit_YaExistePOS", resourceCulture);
            }
        }

        public static string SucursalEdit_AceptacionVales {
            get {
                return ResourceManager.GetString("SucursalEdit_AceptacionVales", resourceCulture);
            }
        }
        
        public static string SucursalEdit_AceptacionValesGroup {
            get {
                return ResourceManager.GetString("SucursalEdit_AceptacionValesGroup", resourceCulture);
            }
        }
        
        public static string SucursalEdit_BuscarEnMapa {
            get {
                return ResourceManager.GetString("SucursalEdit_BuscarEnMapa", resourceCulture);
            }
        }

        public static string SucursalEdit_Cajas {
            get {
                return ResourceManager.GetString("SucursalEdit_Cajas", resourceCulture);
            }
        }
        
        public static string SucursalEdit_CantidadErronea {
            get {
                return ResourceManager.GetString("SucursalEdit_CantidadErronea", resourceCulture);
            }
        }
        
        public static string SucursalEdit_ConfirmCopyListaPrecios {
            get {
                return ResourceManager.GetString("SucursalEdit_ConfirmCopyListaPrecios", resourceCulture);
            }
        }
        
        public static string SucursalEdit_ConfirmDeleteDatosVigentes {
            get {
                return ResourceManager.GetString("SucursalEdit_ConfirmDeleteDatosVigentes", resourceCulture);
            }
        }
        
        public static string SucursalEdit_ConfirmDeleteDatosWithCostos {
            get {
                return ResourceManager.GetString("SucursalEdit_ConfirmDeleteDatosWithCostos", resourceCulture);
            }
        }
        
        public static string SucursalEdit_ConsultaOtrasSucursales {
            get {
                return ResourceManager.GetString("SucursalEdit_ConsultaOtrasSucursales", resourceCulture);
            }
        }
        
        public static string SucursalEdit_CopiarOtraSucursal {
            get {
                return ResourceManager.GetString("SucursalEdit_CopiarOtraSucursal", resourceCulture);
            }
        }
        
        public static string SucursalEdit_CopyFromSucursal {
            get {
                return ResourceManager.GetString("SucursalEdit_CopyFromSucursal", resourceCulture);
            }
        }
        
        public static string SucursalEdit_CopyToSucursales {
            get {
                return ResourceManager.GetString("SucursalEdit_CopyToSucursales", resourceCulture);
            }
        }
        
        public static string SucursalEdit_Costos {
            get {
                return ResourceManager.GetString("SucursalEdit_Costos", resourceCulture);
            }
        }
        
        public static string SucursalEdit_Datos {
            get {
                return ResourceManager.GetString("SucursalEdit_Datos", resourceCulture);
            }
        }
        
        public static string SucursalEdit_DatosBasicosTab {
            get {
                return ResourceManager.GetString("SucursalEdit_DatosBasicosTab", resourceCulture);
            }
        }
        
        public static string SucursalEdit_Depositos {
            get {
                return ResourceManager.GetString("SucursalEdit_Depositos", resourceCulture);
            }
        }
        
        public static string SucursalEdit_EmpleadosFijosTab {
            get {
                return ResourceManager.GetString("SucursalEdit_EmpleadosFijosTab", resourceCulture);
            }
        }
        
        public static string SucursalEdit_EmptyMonedaFactDefault {
            get {
                return ResourceManager.GetString("SucursalEdit_EmptyMonedaFactDefault", resourceCulture);
            }
        }
    }
}
