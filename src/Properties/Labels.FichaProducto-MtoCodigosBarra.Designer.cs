namespace BeldeVik.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Labels {
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (básico).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaBasico {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaBasico", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (compras).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaCompra {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaCompra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (costos).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaCosto {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaCosto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (precios compra).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaPrecioComp {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaPrecioComp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (precios proveedor).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaPrecioProv {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaPrecioProv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (precios y artículos).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaPreciosArts {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaPreciosArts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configuración de empresa (propiedades).
        /// </summary>
        public static string FichaProducto_ConfiguracionEmpresaPropiedades {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresaPropiedades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Curva Talles.
        /// </summary>
        public static string FichaProducto_CurvaTalles {
            get {
                return ResourceManager.GetString("FichaProducto_CurvaTalles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos Adicionales.
        /// </summary>
        public static string FichaProducto_DatosAdicionales {
            get {
                return ResourceManager.GetString("FichaProducto_DatosAdicionales", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Costos.
        /// </summary>
        public static string FichaProducto_DatosAdicionales_Costos {
            get {
                return ResourceManager.GetString("FichaProducto_DatosAdicionales_Costos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos técnicos.
        /// </summary>
        public static string FichaProducto_DatosAdicionales_DatosTecnicos {
            get {
                return ResourceManager.GetString("FichaProducto_DatosAdicionales_DatosTecnicos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos de venta.
        /// </summary>
        public static string FichaProducto_DatosAdicionales_DatosVentas {
            get {
                return ResourceManager.GetString("FichaProducto_DatosAdicionales_DatosVentas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos básicos.
        /// </summary>
        public static string FichaProducto_DatosBasicos {
            get {
                return ResourceManager.GetString("FichaProducto_DatosBasicos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos contables.
        /// </summary>
        public static string FichaProducto_DatosContables {
            get {
                return ResourceManager.GetString("FichaProducto_DatosContables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Se maneja a nivel SKU.
        /// </summary>
        public static string FichaProducto_DatoSeManejaANivelSKU {
            get {
                return ResourceManager.GetString("FichaProducto_DatoSeManejaANivelSKU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos por empresa.
        /// </summary>
        public static string FichaProducto_DatosEmpersa {
            get {
                return ResourceManager.GetString("FichaProducto_DatosEmpersa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos de grupo.
        /// </summary>
        public static string FichaProducto_DatosGroup {
            get {
                return ResourceManager.GetString("FichaProducto_DatosGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos técnicos.
        /// </summary>
        public static string FichaProducto_DatosTecnicos {
            get {
                return ResourceManager.GetString("FichaProducto_DatosTecnicos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Datos de venta.
        /// </summary>
        public static string FichaProducto_DatosVenta {
            get {
                return ResourceManager.GetString("FichaProducto_DatosVenta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Editar categorías.
        /// </summary>
        public static string FichaProducto_EditarCategorias {
            get {
                return ResourceManager.GetString("FichaProducto_EditarCategorias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Editar categoría.
        /// </summary>
        public static string FichaProducto_EditCategoria {
            get {
                return ResourceManager.GetString("FichaProducto_EditCategoria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Editar Talle y Color.
        /// </summary>
        public static string FichaProducto_EditTalleria {
            get {
                return ResourceManager.GetString("FichaProducto_EditTalleria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Imágenes.
        /// </summary>
        public static string FichaProducto_Imagenes {
            get {
                return ResourceManager.GetString("FichaProducto_Imagenes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Liquidación.
        /// </summary>
        public static string FichaProducto_Liquidacion {
            get {
                return ResourceManager.GetString("FichaProducto_Liquidacion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Pedidos Mayorista.
        /// </summary>
        public static string FichaProducto_PedidosMayorista {
            get {
                return ResourceManager.GetString("FichaProducto_PedidosMayorista", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Precios.
        /// </summary>
        public static string FichaProducto_Precios {
            get {
                return ResourceManager.GetString("FichaProducto_Precios", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Productos Relacionados.
        /// </summary>
        public static string FichaProducto_ProductosRelacionados {
            get {
                return ResourceManager.GetString("FichaProducto_ProductosRelacionados", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Propiedades.
        /// </summary>
        public static string FichaProducto_Propiedades {
            get {
                return ResourceManager.GetString("FichaProducto_Propiedades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Recalcular Stock.
        /// </summary>
        public static string FichaProducto_RecalculateStock {
            get {
                return ResourceManager.GetString("FichaProducto_RecalculateStock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Eliminar.
        /// </summary>
        public static string FichaProducto_RemoveImagen {
            get {
                return ResourceManager.GetString("FichaProducto_RemoveImagen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Mostrar Stock Teorico.
        /// </summary>
        public static string FichaProducto_ShowStockTeorico {
            get {
                return ResourceManager.GetString("FichaProducto_ShowStockTeorico", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de SKUs que Contabilizan Stock.
        /// </summary>
        public static string FichaProducto_SKUsContabilizanStock {
            get {
                return ResourceManager.GetString("FichaProducto_SKUsContabilizanStock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Stock.
        /// </summary>
        public static string FichaProducto_Stock {
            get {
                return ResourceManager.GetString("FichaProducto_Stock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de SKUs.
        /// </summary>
        public static string FichaProducto_Tab_SKUs {
            get {
                return ResourceManager.GetString("FichaProducto_Tab_SKUs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Temporalidad.
        /// </summary>
        public static string FichaProducto_Temporalidad {
            get {
                return ResourceManager.GetString("FichaProducto_Temporalidad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Ficha de Producto.
        /// </summary>
        public static string FichaProducto_Title {
            get {
                return ResourceManager.GetString("FichaProducto_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Usar Desc. en Detalle.
        /// </summary>
        public static string FichaProducto_UseRowDetail {
            get {
                return ResourceManager.GetString("FichaProducto_UseRowDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Puntos Desde.
        /// </summary>
        public static string FidelizacionClienteSelection_PuntosDesde {
            get {
                return ResourceManager.GetString("FidelizacionClienteSelection_PuntosDesde", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Puntos Hasta.
        /// </summary>
        public static string FidelizacionClienteSelection_PuntosHasta {
            get {
                return ResourceManager.GetString("FidelizacionClienteSelection_PuntosHasta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Editar.
        /// </summary>
        public static string GadgetCotizacionesCtxMenu_Edit {
            get {
                return ResourceManager.GetString("GadgetCotizacionesCtxMenu_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Remover.
        /// </summary>
        public static string GadgetCotizacionesCtxMenu_Remove {
            get {
                return ResourceManager.GetString("GadgetCotizacionesCtxMenu_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Seleccionar Gadget.
        /// </summary>
        public static string GadgetSelection_Title {
            get {
                return ResourceManager.GetString("GadgetSelection_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de ¿Confirma eliminar el Gadget seleccionado?.
        /// </summary>
        public static string GadgetWindow_confirmDelete {
            get {
                return ResourceManager.GetString("GadgetWindow_confirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de El gadget ya está en uso.
        /// </summary>
        public static string GadgetWindow_GadgetAlreadyAdded {
            get {
                return ResourceManager.GetString("GadgetWindow_GadgetAlreadyAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Haga clic para agregar un nuevo registro....
        /// </summary>
        public static string GridControl_NewRowText {
            get {
                return ResourceManager.GetString("GridControl_NewRowText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Limpiar Selección.
        /// </summary>
        public static string GrupoSucursalSelection_CleanSelection {
            get {
                return ResourceManager.GetString("GrupoSucursalSelection_CleanSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Buscar Grupos de Sucursales.
        /// </summary>
        public static string GrupoSucursalSelection_Title {
            get {
                return ResourceManager.GetString("GrupoSucursalSelection_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Formato de importación:.
        /// </summary>
        public static string ImportData_ImportFormat_Label {
            get {
                return ResourceManager.GetString("ImportData_ImportFormat_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Formato de archivo a importar.
        /// </summary>
        public static string ImportData_ImportFormat_Title {
            get {
                return ResourceManager.GetString("ImportData_ImportFormat_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de No existe ningún formato de archivo definido para el tipo {0}.
        /// </summary>
        public static string ImportFile_NoFormatsDefinedOfType {
            get {
                return ResourceManager.GetString("ImportFile_NoFormatsDefinedOfType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Buscar.
        /// </summary>
        public static string ImportPlanDiario_Busqueda {
            get {
                return ResourceManager.GetString("ImportPlanDiario_Busqueda", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Procesar.
        /// </summary>
        public static string ImportPlanDiario_ButtonLabelProcesar {
            get {
                return ResourceManager.GetString("ImportPlanDiario_ButtonLabelProcesar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Eliminar Importacion.
        /// </summary>
        public static string ImportPlanDiario_DeleteImport {
            get {
                return ResourceManager.GetString("ImportPlanDiario_DeleteImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Elimina de importaciones pasadas.
        /// </summary>
        public static string ImportPlanDiario_DeleteImportTooltip {
            get {
                return ResourceManager.GetString("ImportPlanDiario_DeleteImportTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Empresa no seleccionada.
        /// </summary>
        public static string ImportPlanDiario_EmpresaNotSelected {
            get {
                return ResourceManager.GetString("ImportPlanDiario_EmpresaNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importar.
        /// </summary>
        public static string ImportPlanDiario_HeaderImportar {
            get {
                return ResourceManager.GetString("ImportPlanDiario_HeaderImportar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importar/Eliminar.
        /// </summary>
        public static string ImportPlanDiario_HeaderImportarEliminar {
            get {
                return ResourceManager.GetString("ImportPlanDiario_HeaderImportarEliminar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Procesamiento.
        /// </summary>
        public static string ImportPlanDiario_HeaderProcesar {
            get {
                return ResourceManager.GetString("ImportPlanDiario_HeaderProcesar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Formato:.
        /// </summary>
        public static string ImportPlanDiario_LabelFormato {
            get {
                return ResourceManager.GetString("ImportPlanDiario_LabelFormato", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importar desde archivo.
        /// </summary>
        public static string ImportPlanDiario_LabelImportarDesdeArchivo {
            get {
                return ResourceManager.GetString("ImportPlanDiario_LabelImportarDesdeArchivo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lineas importadas:.
        /// </summary>
        public static string ImportPlanDiario_LabelLineasImportadas {
            get {
                return ResourceManager.GetString("ImportPlanDiario_LabelLineasImportadas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Ver.
        /// </summary>
        public static string ImportPlanDiario_LabelVer {
            get {
                return ResourceManager.GetString("ImportPlanDiario_LabelVer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Líneas procesadas.
        /// </summary>
        public static string ImportPlanDiario_LineasProcesadas {
            get {
                return ResourceManager.GetString("ImportPlanDiario_LineasProcesadas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Procesando.
        /// </summary>
        public static string ImportPlanDiario_ProcesandoLineas {
            get {
                return ResourceManager.GetString("ImportPlanDiario_ProcesandoLineas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Procesar (Tabla):.
        /// </summary>
        public static string ImportPlanDiario_ProcesarLote {
            get {
                return ResourceManager.GetString("ImportPlanDiario_ProcesarLote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Registros eliminados:.
        /// </summary>
        public static string ImportPlanDiario_RegistrosEliminados {
            get {
                return ResourceManager.GetString("ImportPlanDiario_RegistrosEliminados", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Registros importados:.
        /// </summary>
        public static string ImportPlanDiario_RegistrosImportados {
            get {
                return ResourceManager.GetString("ImportPlanDiario_RegistrosImportados", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Sucursal:.
        /// </summary>
        public static string ImportPlanDiario_SucursalCod {
            get {
                return ResourceManager.GetString("ImportPlanDiario_SucursalCod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importación de Plan de compras diario.
        /// </summary>
        public static string ImportPlanDiario_Title {
            get {
                return ResourceManager.GetString("ImportPlanDiario_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Ayuda para Importar Plan.
        /// </summary>
        public static string ImportPlanDiarioHelper_Tittle {
            get {
                return ResourceManager.GetString("ImportPlanDiarioHelper_Tittle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Ignorar Primer línea.
        /// </summary>
        public static string ImportProduct_IgnoreFirstLine {
            get {
                return ResourceManager.GetString("ImportProduct_IgnoreFirstLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Actualizar precios.
        /// </summary>
        public static string ImportProductos_ActualizarPrecios {
            get {
                return ResourceManager.GetString("ImportProductos_ActualizarPrecios", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Archivo:.
        /// </summary>
        public static string ImportProductos_ArchivoEncabezado {
            get {
                return ResourceManager.GetString("ImportProductos_ArchivoEncabezado", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Procesar.
        /// </summary>
        public static string ImportProductos_ButtonLabelProcesar {
            get {
                return ResourceManager.GetString("ImportProductos_ButtonLabelProcesar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importar.
        /// </summary>
        public static string ImportProductos_HeaderImportar {
            get {
                return ResourceManager.GetString("ImportProductos_HeaderImportar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Procesamiento.
        /// </summary>
        public static string ImportProductos_HeaderProcesar {
            get {
                return ResourceManager.GetString("ImportProductos_HeaderProcesar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Bloquear SKUs inexistentes.
        /// </summary>
        public static string ImportProductos_LabelBloquearSKUsInexistentes {
            get {
                return ResourceManager.GetString("ImportProductos_LabelBloquearSKUsInexistentes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Categoría:.
        /// </summary>
        public static string ImportProductos_LabelCodCategoria {
            get {
                return ResourceManager.GetString("ImportProductos_LabelCodCategoria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Crear categoría de hoja faltantes.
        /// </summary>
        public static string ImportProductos_LabelCrearCategoriaFaltante {
            get {
                return ResourceManager.GetString("ImportProductos_LabelCrearCategoriaFaltante", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Empresa:.
        /// </summary>
        public static string ImportProductos_LabelEmpresa {
            get {
                return ResourceManager.GetString("ImportProductos_LabelEmpresa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Formato:.
        /// </summary>
        public static string ImportProductos_LabelFormato {
            get {
                return ResourceManager.GetString("ImportProductos_LabelFormato", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importar desde archivo.
        /// </summary>
        public static string ImportProductos_LabelImportarDesdeArchivo {
            get {
                return ResourceManager.GetString("ImportProductos_LabelImportarDesdeArchivo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lineas importadas:.
        /// </summary>
        public static string ImportProductos_LabelLineasImportadas {
            get {
                return ResourceManager.GetString("ImportProductos_LabelLineasImportadas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lista Precio 1:.
        /// </summary>
        public static string ImportProductos_LabelListaPrecio1 {
            get {
                return ResourceManager.GetString("ImportProductos_LabelListaPrecio1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lista Precio 2:.
        /// </summary>
        public static string ImportProductos_LabelListaPrecio2 {
            get {
                return ResourceManager.GetString("ImportProductos_LabelListaPrecio2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lista Precio 3:.
        /// </summary>
        public static string ImportProductos_LabelListaPrecio3 {
            get {
                return ResourceManager.GetString("ImportProductos_LabelListaPrecio3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lista Precio 4:.
        /// </summary>
        public static string ImportProductos_LabelListaPrecio4 {
            get {
                return ResourceManager.GetString("ImportProductos_LabelListaPrecio4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lista Precio 5:.
        /// </summary>
        public static string ImportProductos_LabelListaPrecio5 {
            get {
                return ResourceManager.GetString("ImportProductos_LabelListaPrecio5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lista Precio 6:.
        /// </summary>
        public static string ImportProductos_LabelListaPrecio6 {
            get {
                return ResourceManager.GetString("ImportProductos_LabelListaPrecio6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Parámetros.
        /// </summary>
        public static string ImportProductos_LabelParametros {
            get {
                return ResourceManager.GetString("ImportProductos_LabelParametros", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Precio impuesto incluido:.
        /// </summary>
        public static string ImportProductos_LabelPrecioIVAInc {
            get {
                return ResourceManager.GetString("ImportProductos_LabelPrecioIVAInc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Process ID:.
        /// </summary>
        public static string ImportProductos_LabelProcessID {
            get {
                return ResourceManager.GetString("ImportProductos_LabelProcessID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Ver.
        /// </summary>
        public static string ImportProductos_LabelVer {
            get {
                return ResourceManager.GetString("ImportProductos_LabelVer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Ver Log....
        /// </summary>
        public static string ImportProductos_LabelViewLog {
            get {
                return ResourceManager.GetString("ImportProductos_LabelViewLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Actualizacion.
        /// </summary>
        public static string ImportProductos_RabioButtonActualizacion {
            get {
                return ResourceManager.GetString("ImportProductos_RabioButtonActualizacion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Chequeo.
        /// </summary>
        public static string ImportProductos_RabioButtonChequeo {
            get {
                return ResourceManager.GetString("ImportProductos_RabioButtonChequeo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importar productos.
        /// </summary>
        public static string ImportProductos_RabioButtonImportProductos {
            get {
                return ResourceManager.GetString("ImportProductos_RabioButtonImportProductos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Proceso.
        /// </summary>
        public static string ImportProductos_RabioButtonProcesamiento {
            get {
                return ResourceManager.GetString("ImportProductos_RabioButtonProcesamiento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Actualizar precios.
        /// </summary>
        public static string ImportProductos_RabioButtonUpdatePrecios {
            get {
                return ResourceManager.GetString("ImportProductos_RabioButtonUpdatePrecios", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Actualizar precios por SKU.
        /// </summary>
        public static string ImportProductos_RabioButtonUpdatePreciosPorSKU {
            get {
                return ResourceManager.GetString("ImportProductos_RabioButtonUpdatePreciosPorSKU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Solo crear nuevos productos.
        /// </summary>
        public static string ImportProductos_SoloCrearProducto {
            get {
                return ResourceManager.GetString("ImportProductos_SoloCrearProducto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Importación de productos.
        /// </summary>
        public static string ImportProductos_Title {
            get {
                return ResourceManager.GetString("ImportProductos_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Filtra los registros que no están definidos como productos, exclusivo frente a la posibilidad de crear productos..
        /// </summary>
        public static string ImportProductos_ToolTipoBloquearSKUsInexistentes {
            get {
                return ResourceManager.GetString("ImportProductos_ToolTipoBloquearSKUsInexistentes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Asistente de Importación de productos.
        /// </summary>
        public static string ImportProductWizzard_Title {
            get {
                return ResourceManager.GetString("ImportProductWizzard_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Dia.
        /// </summary>
        public static string LimitesEmpleados_Dia {
            get {
                return ResourceManager.GetString("LimitesEmpleados_Dia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Límite no establecido.
        /// </summary>
        public static string LimitesEmpleados_LimiteNoEstablecido {
            get {
                return ResourceManager.GetString("LimitesEmpleados_LimiteNoEstablecido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Modificar.
        /// </summary>
        public static string LimitesEmpleados_Modificar {
            get {
                return ResourceManager.GetString("LimitesEmpleados_Modificar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de El rango no es valido, ingrese un valor mayor a 0 y menor a 99.999.
        /// </summary>
        public static string LimitesEmpleados_RangoInvalido {
            get {
                return ResourceManager.GetString("LimitesEmpleados_RangoInvalido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Resetear limites.
        /// </summary>
        public static string LimitesEmpleados_ResetLimits {
            get {
                return ResourceManager.GetString("LimitesEmpleados_ResetLimits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de ¿Estas seguro que deseas resetear todos los limites?.
        /// </summary>
        public static string LimitesEmpleados_ResetLimits_Confirm {
            get {
                return ResourceManager.GetString("LimitesEmpleados_ResetLimits_Confirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Resetear limites para el dia.
        /// </summary>
        public static string LimitesEmpleados_ResetLimitsOnDay {
            get {
                return ResourceManager.GetString("LimitesEmpleados_ResetLimitsOnDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Seleccionar dia:.
        /// </summary>
        public static string LimitesEmpleados_SeleccionarDia {
            get {
                return ResourceManager.GetString("LimitesEmpleados_SeleccionarDia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Limites de descuento por empleado.
        /// </summary>
        public static string LimitesEmpleados_Title {
            get {
                return ResourceManager.GetString("LimitesEmpleados_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de La configuración de la aplicación es incorrecta, contactese con Servicio Técnico.
        /// </summary>
        public static string Login_BadAppConfiguration {
            get {
                return ResourceManager.GetString("Login_BadAppConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Entrar a Grupo Comercial.
        /// </summary>
        public static string Login_EntrarGrupocomercial {
            get {
                return ResourceManager.GetString("Login_EntrarGrupocomercial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Error.
        /// </summary>
        public static string Login_Error {
            get {
                return ResourceManager.GetString("Login_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Inicio de sesión.
        /// </summary>
        public static string Login_Title {
            get {
                return ResourceManager.GetString("Login_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de ENTRAR A GRUPO COMERCIAL.
        /// </summary>
        public static string LoginToGrupoComercial {
            get {
                return ResourceManager.GetString("LoginToGrupoComercial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Log de interfaces.
        /// </summary>
        public static string LogsInterfaces_Title {
            get {
                return ResourceManager.GetString("LogsInterfaces_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Mensajes de facturación.
        /// </summary>
        public static string MensajesFacturacion_Title {
            get {
                return ResourceManager.GetString("MensajesFacturacion_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nº de Autorización:.
        /// </summary>
        public static string ModificarCobranza_Autorizacion {
            get {
                return ResourceManager.GetString("ModificarCobranza_Autorizacion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Autorización:.
        /// </summary>
        public static string ModificarCobranza_Autorizacion1 {
            get {
                return ResourceManager.GetString("ModificarCobranza_Autorizacion1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Cheque Recibido:.
        /// </summary>
        public static string ModificarCobranza_ChequeRecibido {
            get {
                return ResourceManager.GetString("ModificarCobranza_ChequeRecibido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Documento:.
        /// </summary>
        public static string ModificarCobranza_Documento {
            get {
                return ResourceManager.GetString("ModificarCobranza_Documento", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de No ha seleccionado/cargado un cheque actual.
        /// </summary>
        public static string ModificarCobranza_EmptyChequeActual {
            get {
                return ResourceManager.GetString("ModificarCobranza_EmptyChequeActual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de No ha seleccionado/cargado el nuevo medio de pago.
        /// </summary>
        public static string ModificarCobranza_EmptyMedioDePago {
            get {
                return ResourceManager.GetString("ModificarCobranza_EmptyMedioDePago", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de No ha indicado el titular del cheque.
        /// </summary>
        public static string ModificarCobranza_EmptyTitularCheque {
            get {
                return ResourceManager.GetString("ModificarCobranza_EmptyTitularCheque", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nº de Lote:.
        /// </summary>
        public static string ModificarCobranza_Lote {
            get {
                return ResourceManager.GetString("ModificarCobranza_Lote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Lote:.
        /// </summary>
        public static string ModificarCobranza_Lote1 {
            get {
                return ResourceManager.GetString("ModificarCobranza_Lote1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nuevo medio de pago:.
        /// </summary>
        public static string ModificarCobranza_ModificarA {
            get {
                return ResourceManager.GetString("ModificarCobranza_ModificarA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Pagos:.
        /// </summary>
        public static string ModificarCobranza_Pagos {
            get {
                return ResourceManager.GetString("ModificarCobranza_Pagos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Propina:.
        /// </summary>
        public static string ModificarCobranza_Propina {
            get {
                return ResourceManager.GetString("ModificarCobranza_Propina", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Propina:.
        /// </summary>
        public static string ModificarCobranza_Propina1 {
            get {
                return ResourceManager.GetString("ModificarCobranza_Propina1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Recibo Compra.
        /// </summary>
        public static string ModificarCobranza_ReciboCompraTitulo {
            get {
                return ResourceManager.GetString("ModificarCobranza_ReciboCompraTitulo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Serie y Numero:.
        /// </summary>
        public static string ModificarCobranza_SerieYNumero {
            get {
                return ResourceManager.GetString("ModificarCobranza_SerieYNumero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nº de autorización.
        /// </summary>
        public static string ModificarCobranza_Tarjeta_AutorizacionNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_AutorizacionNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nº de lote.
        /// </summary>
        public static string ModificarCobranza_Tarjeta_LoteNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_LoteNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de últimos 4 dígitos.
        /// </summary>
        public static string ModificarCobranza_Tarjeta_Ultimos4DigitosNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_Ultimos4DigitosNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de cupón.
        /// </summary>
        public static string ModificarCobranza_Tarjeta_VoucherNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_VoucherNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Modificar Cobranza.
        /// </summary>
        public static string ModificarCobranza_TitleModCobranza {
            get {
                return ResourceManager.GetString("ModificarCobranza_TitleModCobranza", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Modificar Cobranza.
        /// </summary>
        public static string ModificarCobranza_TitleModCobranza1 {
            get {
                return ResourceManager.GetString("ModificarCobranza_TitleModCobranza1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Recibo.
        /// </summary>
        public static string ModificarCobranza_TitleRecibo {
            get {
                return ResourceManager.GetString("ModificarCobranza_TitleRecibo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Transacción Externa.
        /// </summary>
        public static string ModificarCobranza_TransaccionExterna {
            get {
                return ResourceManager.GetString("ModificarCobranza_TransaccionExterna", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Transacción Offline.
        /// </summary>
        public static string ModificarCobranza_TransaccionOffline {
            get {
                return ResourceManager.GetString("ModificarCobranza_TransaccionOffline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Transacción Online.
        /// </summary>
        public static string ModificarCobranza_TransaccionOnline {
            get {
                return ResourceManager.GetString("ModificarCobranza_TransaccionOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Últimos 4 digitos de la tarjeta:.
        /// </summary>
        public static string ModificarCobranza_Ultimos4Digitos {
            get {
                return ResourceManager.GetString("ModificarCobranza_Ultimos4Digitos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nº de Voucher:.
        /// </summary>
        public static string ModificarCobranza_Voucher {
            get {
                return ResourceManager.GetString("ModificarCobranza_Voucher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Voucher:.
        /// </summary>
        public static string ModificarCobranza_Voucher1 {
            get {
                return ResourceManager.GetString("ModificarCobranza_Voucher1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Hacer clic derecho para modificar el gadget..
        /// </summary>
        public static string ModificarGadgetCotizacionesTooltip {
            get {
                return ResourceManager.GetString("ModificarGadgetCotizacionesTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Doble Click para modificar la imagen.
        /// </summary>
        public static string ModificarImagenTooltip {
            get {
                return ResourceManager.GetString("ModificarImagenTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de El precio del SKU de origen es diferente al SKU de destino, ó el SKU de origen es calidad Baja. Que desea hacer?.
        /// </summary>
        public static string ModificarPreciosIgual_Label {
            get {
                return ResourceManager.GetString("ModificarPreciosIgual_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de El precio del SKU de origen es diferente al SKU de destino.Que desea hacer?.
        /// </summary>
        public static string ModificarPreciosIgualCalidad_Label {
            get {
                return ResourceManager.GetString("ModificarPreciosIgualCalidad_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Modificar Valor.
        /// </summary>
        public static string ModificarValorCotizacion_Tittle {
            get {
                return ResourceManager.GetString("ModificarValorCotizacion_Tittle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Editar Fecha.
        /// </summary>
        public static string MovimientoCaja_EditarFecha {
            get {
                return ResourceManager.GetString("MovimientoCaja_EditarFecha", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Apert./=Cierre.
        /// </summary>
        public static string MovimientosCaja_ColApertura {
            get {
                return ResourceManager.GetString("MovimientosCaja_ColApertura", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Generar mapa.
        /// </summary>
        public static string Mto_Roles_GenerateMap {
            get {
                return ResourceManager.GetString("Mto_Roles_GenerateMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Empleado asignado.
        /// </summary>
        public static string MtoAreas_EmpleadosAsignados {
            get {
                return ResourceManager.GetString("MtoAreas_EmpleadosAsignados", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Existentes.
        /// </summary>
        public static string MtoAreas_Existentes {
            get {
                return ResourceManager.GetString("MtoAreas_Existentes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Areas.
        /// </summary>
        public static string MtoAreas_Title {
            get {
                return ResourceManager.GetString("MtoAreas_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de No podrá eliminar esta area, porque existe un Usuario SAT vinculado a ella..
        /// </summary>
        public static string MtoAreas_UsuarioAsignadoError {
            get {
                return ResourceManager.GetString("MtoAreas_UsuarioAsignadoError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Existentes.
        /// </summary>
        public static string MtoCalidades_Existentes {
            get {
                return ResourceManager.GetString("MtoCalidades_Existentes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Calidades.
        /// </summary>
        public static string MtoCalidades_Title {
            get {
                return ResourceManager.GetString("MtoCalidades_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Agregar sucursales.
        /// </summary>
        public static string MtoCambioTipoEmpleado_Agregar {
            get {
                return ResourceManager.GetString("MtoCambioTipoEmpleado_Agregar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Realizar el cambio luego de
        ///cantidad de dias consecutivos:.
        /// </summary>
        public static string MtoCambioTipoEmpleado_CambiarLuegoDias {
            get {
                return ResourceManager.GetString("MtoCambioTipoEmpleado_CambiarLuegoDias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de El valor que ingreso es inválido, por favor ingrese un valor mayor a .
        /// </summary>
        public static string MtoCambioTipoEmpleado_RangoEmpleadoInvalido {
            get {
                return ResourceManager.GetString("MtoCambioTipoEmpleado_RangoEmpleadoInvalido", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Consideramos cada dia inactivo como aquellos dia sin venta todo el dia.
        ///A los dias activos se le suma, concecutivamente, 1, a los dias inactivos se le resta, concecutivamente, 1..
        /// </summary>
        public static string MtoCambioTipoEmpleado_Tip {
            get {
                return ResourceManager.GetString("MtoCambioTipoEmpleado_Tip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Categorías existentes.
        /// </summary>
        public static string MtoCategoria_Existentes {
            get {
                return ResourceManager.GetString("MtoCategoria_Existentes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Valores de categoría.
        /// </summary>
        public static string MtoCategoria_MtoValores {
            get {
                return ResourceManager.GetString("MtoCategoria_MtoValores", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nueva subcategoría.
        /// </summary>
        public static string MtoCategoria_NewOnParent {
            get {
                return ResourceManager.GetString("MtoCategoria_NewOnParent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Nueva Categoría.
        /// </summary>
        public static string MtoCategoria_RootName {
            get {
                return ResourceManager.GetString("MtoCategoria_RootName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Seleccione una sucursal..
        /// </summary>
        public static string MtoCategoria_SubTitle {
            get {
                return ResourceManager.GetString("MtoCategoria_SubTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Categorías.
        /// </summary>
        public static string MtoCategoria_Title {
            get {
                return ResourceManager.GetString("MtoCategoria_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Editar valores.
        /// </summary>
        public static string MtoCategorias_EditarValores {
            get {
                return ResourceManager.GetString("MtoCategorias_EditarValores", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Guardar valores numéricos en texto.
        /// </summary>
        public static string MtoCategorias_Numeric2Text {
            get {
                return ResourceManager.GetString("MtoCategorias_Numeric2Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida.
        /// </summary>
        public static string MtoCategorias_Text2Numeric {
            get {
                return ResourceManager.GetString("MtoCategorias_Text2Numeric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Configurar sucursales.
        /// </summary>
        public static string MtoCategoriasClientesRetail_ConfigSucursales {
            get {
                return ResourceManager.GetString("MtoCategoriasClientesRetail_ConfigSucursales", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Existentes.
        /// </summary>
        public static string MtoCategoriasClientesRetail_Existentes {
            get {
                return ResourceManager.GetString("MtoCategoriasClientesRetail_Existentes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Categorías de clientes.
        /// </summary>
        public static string MtoCategoriasClientesRetail_Title {
            get {
                return ResourceManager.GetString("MtoCategoriasClientesRetail_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de No se pueden repetir sucursales.
        /// </summary>
        public static string MtoCategoriasClientesRetail_Unique_Sucursal {
            get {
                return ResourceManager.GetString("MtoCategoriasClientesRetail_Unique_Sucursal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Valores de categoría ({0}).
        /// </summary>
        public static string MtoCategoriaValores_Title {
            get {
                return ResourceManager.GetString("MtoCategoriaValores_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Agregar el código..
        /// </summary>
        public static string MtoCodigosBarra_AgregarCodigoX {
            get {
                return ResourceManager.GetString("MtoCodigosBarra_AgregarCodigoX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de El código ingresado ya esta agregado, por favor ingrese otro código..
        /// </summary>
        public static string MtoCodigosBarra_CodigoRepeitdo {
            get {
                return ResourceManager.GetString("MtoCodigosBarra_CodigoRepeitdo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Modificado.
        /// </summary>
        public static string MtoCodigosBarra_ColIsModified {
            get {
                return ResourceManager.GetString("MtoCodigosBarra_ColIsModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Desde:
        ///{0}
        ///Fecha Máx.:
        ///{1}.
        /// </summary>
        public static string MtoCodigosBarra_FiltroHeader {
            get {
                return ResourceManager.GetString("MtoCodigosBarra_FiltroHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida de Códigos de barra que han sido modificado m&#xe1;s de ${0} veces. .
        /// </summary>
        public static string MtoCodigosBarra_IsModifiedTooltip {
            get {
                return ResourceManager.GetString("MtoCodigosBarra_IsModifiedTooltip", resourceCulture);
            }
        }
    }
}
