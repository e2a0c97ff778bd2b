namespace BeldeVik.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Labels {

        /// <summary>
        ///   Looks up a localized string similar to Filtros.
        /// </summary>
        public static string ConciliacionTC_Filtros_Title {
            get {
                return ResourceManager.GetString("ConciliacionTC_Filtros_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Formato.
        /// </summary>
        public static string ConciliacionTC_FormaPago {
            get {
                return ResourceManager.GetString("ConciliacionTC_FormaPago", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Formato.
        /// </summary>
        public static string ConciliacionTC_Formato {
            get {
                return ResourceManager.GetString("ConciliacionTC_Formato", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Importar archivos.
        /// </summary>
        public static string ConciliacionTC_ImportarArchivos {
            get {
                return ResourceManager.GetString("ConciliacionTC_ImportarArchivos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manual.
        /// </summary>
        public static string ConciliacionTC_Manual_Title {
            get {
                return ResourceManager.GetString("ConciliacionTC_Manual_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Todas |
        ///Ninguna.
        /// </summary>
        public static string ConciliacionTC_SelectAll_None_Tarjetas {
            get {
                return ResourceManager.GetString("ConciliacionTC_SelectAll_None_Tarjetas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tarjetas.
        /// </summary>
        public static string ConciliacionTC_Tarjetas {
            get {
                return ResourceManager.GetString("ConciliacionTC_Tarjetas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tipo de Conciliación.
        /// </summary>
        public static string ConciliacionTC_TipoConciliacion {
            get {
                return ResourceManager.GetString("ConciliacionTC_TipoConciliacion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Conciliación TC.
        /// </summary>
        public static string ConciliacionTC_Title {
            get {
                return ResourceManager.GetString("ConciliacionTC_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Código de barras.
        /// </summary>
        public static string CondigCodBarras_Title {
            get {
                return ResourceManager.GetString("CondigCodBarras_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El código ingresado ya existe.
        /// </summary>
        public static string Config_SKU_CodigosYaExistentes {
            get {
                return ResourceManager.GetString("Config_SKU_CodigosYaExistentes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Categorías.
        /// </summary>
        public static string ConfigCodBarras_Categorias {
            get {
                return ResourceManager.GetString("ConfigCodBarras_Categorias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hay cambios sin guardar.
        ///¿Desea guardarlos antes de cerrar?.
        /// </summary>
        public static string ConfigCodBarras_ChangesNotSaved {
            get {
                return ResourceManager.GetString("ConfigCodBarras_ChangesNotSaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Código de barras.
        /// </summary>
        public static string ConfigCodBarras_CodigoBarras {
            get {
                return ResourceManager.GetString("ConfigCodBarras_CodigoBarras", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirmar.
        /// </summary>
        public static string ConfigCodBarras_ContinueWithoutSaveChanges {
            get {
                return ResourceManager.GetString("ConfigCodBarras_ContinueWithoutSaveChanges", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Indique si el SKU es código interno..
        /// </summary>
        public static string ConfigCodBarras_DefineSKUTip {
            get {
                return ResourceManager.GetString("ConfigCodBarras_DefineSKUTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Arrastre elementos a esta lista, utilice expansión por niveles.
        /// </summary>
        public static string ConfigCodBarras_DragDropTip {
            get {
                return ResourceManager.GetString("ConfigCodBarras_DragDropTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El siguiente elemento ya ha sido agregado a esta lista:.
        /// </summary>
        public static string ConfigCodBarras_ItemAlreadyAdded {
            get {
                return ResourceManager.GetString("ConfigCodBarras_ItemAlreadyAdded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Elementos pertenecientes a los códigos de barra.
        /// </summary>
        public static string ConfigCodBarras_Items {
            get {
                return ResourceManager.GetString("ConfigCodBarras_Items", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Determina la máxima cantidad de dígitos que puede tener el código. Puede poner 0 si quiere que no tenga máximo..
        /// </summary>
        public static string ConfigCodBarras_MaxLargoTip {
            get {
                return ResourceManager.GetString("ConfigCodBarras_MaxLargoTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cantidad de Dígitos.
        /// </summary>
        public static string ConfigCodBarras_TotalDigitos {
            get {
                return ResourceManager.GetString("ConfigCodBarras_TotalDigitos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cuenta General.
        /// </summary>
        public static string ConfigContable_CuentaGral {
            get {
                return ResourceManager.GetString("ConfigContable_CuentaGral", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cuentas Generales.
        /// </summary>
        public static string ConfigContable_CuentasGrales {
            get {
                return ResourceManager.GetString("ConfigContable_CuentasGrales", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empresa.
        /// </summary>
        public static string ConfigContable_Empresa {
            get {
                return ResourceManager.GetString("ConfigContable_Empresa", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Impuestos.
        /// </summary>
        public static string ConfigContable_Impuestos {
            get {
                return ResourceManager.GetString("ConfigContable_Impuestos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Medios de Pago.
        /// </summary>
        public static string ConfigContable_MediosPago {
            get {
                return ResourceManager.GetString("ConfigContable_MediosPago", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mov. de Caja.
        /// </summary>
        public static string ConfigContable_MovimientosCaja {
            get {
                return ResourceManager.GetString("ConfigContable_MovimientosCaja", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La configuración se ha guardado.
        /// </summary>
        public static string ConfigContable_SaveSucceed {
            get {
                return ResourceManager.GetString("ConfigContable_SaveSucceed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sucursal.
        /// </summary>
        public static string ConfigContable_Sucursal {
            get {
                return ResourceManager.GetString("ConfigContable_Sucursal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tarjetas.
        /// </summary>
        public static string ConfigContable_TarjetasCredito {
            get {
                return ResourceManager.GetString("ConfigContable_TarjetasCredito", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuración de Contabilidad.
        /// </summary>
        public static string ConfigContable_Title {
            get {
                return ResourceManager.GetString("ConfigContable_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unid. Gestión.
        /// </summary>
        public static string ConfigContable_UnidadGestion {
            get {
                return ResourceManager.GetString("ConfigContable_UnidadGestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cuenta General ya ha sido agregada a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_CuentaGral {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_CuentaGral", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Impuesto ya ha sido agregado a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_Impuestos {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_Impuestos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Medio de Pago ya ha sido agregado a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_MediosPago {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_MediosPago", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Movimiento de Caja ya ha sido agregado a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_MovimientosCaja {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_MovimientosCaja", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tarjeta ya ha sido agregada a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_TarjetasCredito {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_TarjetasCredito", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unid. Gestión con Calidad ya ha sido agregada a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_UnidadGestionConCalidad {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_UnidadGestionConCalidad", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unid. Gestión sin Calidad ya ha sido agregada a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_UnidadGestionSinCalidad {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_UnidadGestionSinCalidad", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vale ya ha sido agregado a la lista: {0}.
        /// </summary>
        public static string ConfigContable_Unique_Vale {
            get {
                return ResourceManager.GetString("ConfigContable_Unique_Vale", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vale.
        /// </summary>
        public static string ConfigContable_Vale {
            get {
                return ResourceManager.GetString("ConfigContable_Vale", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tipo Doc..
        /// </summary>
        public static string ConfigContable_Vale_TipoDocumento {
            get {
                return ResourceManager.GetString("ConfigContable_Vale_TipoDocumento", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Este medio de pago no tiene sentido para esta empresa..
        /// </summary>
        public static string ConfigContable_ValidateTipoMedioPagoEmpresa_CuentaNoAplica {
            get {
                return ResourceManager.GetString("ConfigContable_ValidateTipoMedioPagoEmpresa_CuentaNoAplica", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alta Masiva.
        /// </summary>
        public static string ConfigPlanesYPromos_AltaMasiva {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_AltaMasiva", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buscar en Historico.
        /// </summary>
        public static string ConfigPlanesYPromos_BuscarHistorico {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_BuscarHistorico", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Se perderán las cantidades ingresadas en los planes cancelados. ¿Continuar?.
        /// </summary>
        public static string ConfigPlanesYPromos_CantRemove_ChangeVigenciaConfirmation {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_CantRemove_ChangeVigenciaConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to % Absor. del Banco.
        /// </summary>
        public static string ConfigPlanesYPromos_InteresAbsBanco {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_InteresAbsBanco", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to % Absor. de la Empresa.
        /// </summary>
        public static string ConfigPlanesYPromos_InteresAbsEmpresa {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_InteresAbsEmpresa", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modificación Masiva.
        /// </summary>
        public static string ConfigPlanesYPromos_ModMasiva {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_ModMasiva", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Planes y Promociones.
        /// </summary>
        public static string ConfigPlanesYPromos_Title {
            get {
                return ResourceManager.GetString("ConfigPlanesYPromos_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Anterior.
        /// </summary>
        public static string ConfigPromoFinanciera_Anterior {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_Anterior", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure la Promoción Financiera.
        /// </summary>
        public static string ConfigPromoFinanciera_ConfigurePromocion {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_ConfigurePromocion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe seleccionar una Tarjeta de Credito..
        /// </summary>
        public static string ConfigPromoFinanciera_SeleccionarTarjetaCredito {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_SeleccionarTarjetaCredito", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione las Sucursales en donde aplica esta promoción.
        /// </summary>
        public static string ConfigPromoFinanciera_SeleccioneSucursales {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_SeleccioneSucursales", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seleccione una Tarjeta de Crédito y presione &apos;Nueva Financiera&apos; para crear una Promoción para esa Tarjeta de Crédito.
        /// </summary>
        public static string ConfigPromoFinanciera_SeleccioneTarjetaCredito {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_SeleccioneTarjetaCredito", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Siguiente.
        /// </summary>
        public static string ConfigPromoFinanciera_Siguiente {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_Siguiente", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe seleccionar una sucursal..
        /// </summary>
        public static string ConfigPromoFinanciera_SucursalNoSeleccionada {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_SucursalNoSeleccionada", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe asignar una identificación a esta tarjeta..
        /// </summary>
        public static string ConfigPromoFinanciera_Tip {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_Tip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Promoción Financiera.
        /// </summary>
        public static string ConfigPromoFinanciera_Title {
            get {
                return ResourceManager.GetString("ConfigPromoFinanciera_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La suma de los porcentajes de absorción del Banco y absorción de la Empresa no deben superar el 100%.
        /// </summary>
        public static string ConfigPromoFinancieras_WrongSumAbsorcionInteres {
            get {
                return ResourceManager.GetString("ConfigPromoFinancieras_WrongSumAbsorcionInteres", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Agregar código de barras.
        /// </summary>
        public static string ConfigSKUEmpresa_AddCodeBarras {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_AddCodeBarras", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Agregar subitems.
        /// </summary>
        public static string ConfigSKUEmpresa_AddSKUsBtn {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_AddSKUsBtn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to En donde desea cambiar la temporada?.
        /// </summary>
        public static string ConfigSKUEmpresa_ChangeTemporadaTip {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_ChangeTemporadaTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Es código Interno (no puede eliminarse).
        /// </summary>
        public static string ConfigSKUEmpresa_CodBarrasEsInterno {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_CodBarrasEsInterno", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Código de Barras.
        /// </summary>
        public static string ConfigSKUEmpresa_CodigoBarras_Title {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_CodigoBarras_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Códigos de Barra.
        /// </summary>
        public static string ConfigSKUEmpresa_CodigosBarra {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_CodigosBarra", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuración General.
        /// </summary>
        public static string ConfigSKUEmpresa_ConfiguracionGeneral {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_ConfiguracionGeneral", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El Porcentaje de Personalización determina el costo de los Subitems cuando la Receta lo define. Para modificarlo vaya a la pestaña Configuración General..
        /// </summary>
        public static string ConfigSKUEmpresa_CostoReadonly {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_CostoReadonly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No hay ningún valor en Costo..
        /// </summary>
        public static string ConfigSKUEmpresa_PrecioCompetencia_EmptyCosto {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_PrecioCompetencia_EmptyCosto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Los Precios de Competencia calculados por Proveedor se actualizan con cada cambio en la tabla de Costo. Puede agregar Precios de carácter Informativo..
        /// </summary>
        public static string ConfigSKUEmpresa_PrecioCompetenciaReadonly {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_PrecioCompetenciaReadonly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No hay un valor en Costo..
        /// </summary>
        public static string ConfigSKUEmpresa_PrecioProveedor_EmptyCosto {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_PrecioProveedor_EmptyCosto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Los Precios calculados por Proveedor se actualizan con cada cambio en la tabla de Costo. Puede agregar Precios de carácter Informativo..
        /// </summary>
        public static string ConfigSKUEmpresa_PrecioProveedorReadonly {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_PrecioProveedorReadonly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Producto.
        /// </summary>
        public static string ConfigSKUEmpresa_Producto {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_Producto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remover Código de Barras.
        /// </summary>
        public static string ConfigSKUEmpresa_RemoveCodeBarras {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_RemoveCodeBarras", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El Saldo puede modificarse si no aparece el Último Pasaje..
        /// </summary>
        public static string ConfigSKUEmpresa_SaldoReadonly {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_SaldoReadonly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fijar como Código Interno.
        /// </summary>
        public static string ConfigSKUEmpresa_SetInternoCodeBarras {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_SetInternoCodeBarras", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Componentes.
        /// </summary>
        public static string ConfigSKUEmpresa_TabComponentes {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TabComponentes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Costo.
        /// </summary>
        public static string ConfigSKUEmpresa_TabCosto {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TabCosto", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Datos Básicos.
        /// </summary>
        public static string ConfigSKUEmpresa_TabDatosBasicos {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TabDatosBasicos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Precios e Impuestos.
        /// </summary>
        public static string ConfigSKUEmpresa_TabOtrasPropiedades {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TabOtrasPropiedades", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Precios de Competencia.
        /// </summary>
        public static string ConfigSKUEmpresa_TabPreciosCompetencia {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TabPreciosCompetencia", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Precios calculados por Proveedor.
        /// </summary>
        public static string ConfigSKUEmpresa_TabPreciosProveedor {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TabPreciosProveedor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to La visible de la referencia del SKU Hijo cambiará si la visible en la Temporada COMPRA del Padre es diferente al de la Temporada del SKU Hijo. Podemos retirar la Temporada del Hijo o agregar una nueva Conversion Temporada Compra-Hijo..
        /// </summary>
        public static string ConfigSKUEmpresa_TempodadaReadonly {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_TempodadaReadonly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuración de Empresa.
        /// </summary>
        public static string ConfigSKUEmpresa_Title {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El Saldo no puede modificarse si aparece el Último Pasaje..
        /// </summary>
        public static string ConfigSKUEmpresa_UltimoPasajeASaldo {
            get {
                return ResourceManager.GetString("ConfigSKUEmpresa_UltimoPasajeASaldo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El código ya existe..
        /// </summary>
        public static string ConfigTarjetas_CodigoUnique {
            get {
                return ResourceManager.GetString("ConfigTarjetas_CodigoUnique", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El porcentaje de interes para el cliente no puede ser negativo..
        /// </summary>
        public static string ConfigTarjetas_InteresClienteNegativo {
            get {
                return ResourceManager.GetString("ConfigTarjetas_InteresClienteNegativo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No puede eliminarse la conversión {0} al sistema externo por el siguiente motivo: {1}.
        /// </summary>
        public static string ConfigTarjetas_ModifyConversionSistemaExterno {
            get {
                return ResourceManager.GetString("ConfigTarjetas_ModifyConversionSistemaExterno", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El nombre ya existe..
        /// </summary>
        public static string ConfigTarjetas_NombreUnique {
            get {
                return ResourceManager.GetString("ConfigTarjetas_NombreUnique", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ya existe un Plan de Pagos con este Código..
        /// </summary>
        public static string ConfigTarjetas_PlanPagosUnique {
            get {
                return ResourceManager.GetString("ConfigTarjetas_PlanPagosUnique", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Realmente quiere eliminar la Promoción Financiera y las Financiaciones configuradas sobre ella?.
        /// </summary>
        public static string ConfigTarjetas_RemoveFinancieraConfirm {
            get {
                return ResourceManager.GetString("ConfigTarjetas_RemoveFinancieraConfirm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Realmente quiere eliminar la Tarjeta de Credito?.
        /// </summary>
        public static string ConfigTarjetas_RemoveTarjetaConfirm {
            get {
                return ResourceManager.GetString("ConfigTarjetas_RemoveTarjetaConfirm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Antes de modificar debe guardar los cambios pendientes.
        /// </summary>
        public static string ConfigTarjetas_SaveBeforeEditPromociones {
            get {
                return ResourceManager.GetString("ConfigTarjetas_SaveBeforeEditPromociones", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tarjetas.
        /// </summary>
        public static string ConfigTarjetas_Title {
            get {
                return ResourceManager.GetString("ConfigTarjetas_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Nueva Promoción Financiera.
        /// </summary>
        public static string ConfigTarjetasCredito_NewFinancieraBtn {
            get {
                return ResourceManager.GetString("ConfigTarjetasCredito_NewFinancieraBtn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Promociones.
        /// </summary>
        public static string ConfigTarjetasCredito_PromcionesColumn {
            get {
                return ResourceManager.GetString("ConfigTarjetasCredito_PromcionesColumn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuración de Tarjetas.
        /// </summary>
        public static string ConfigTarjetasCredito_Title {
            get {
                return ResourceManager.GetString("ConfigTarjetasCredito_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configurar Promociones.
        /// </summary>
        public static string ConfigTarjetasCredito_VerPromocionesTarjeta {
            get {
                return ResourceManager.GetString("ConfigTarjetasCredito_VerPromocionesTarjeta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El monto &quot;Desde&quot; no puede ser mayor ni igual al monto &quot;Hasta&quot;..
        /// </summary>
        public static string ConfigTrajetas_ImporteDesdeMayorImporteHasta {
            get {
                return ResourceManager.GetString("ConfigTrajetas_ImporteDesdeMayorImporteHasta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No se ha podido establecer la conexión con la base de datos.
        /// </summary>
        public static string ConfiguracionApp_ConnectionError {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Conexión Exitosa..
        /// </summary>
        public static string ConfiguracionApp_ConnectionOK {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server Name.
        /// </summary>
        public static string ConfiguracionApp_ConnectionString_DataSource {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionString_DataSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DataBase.
        /// </summary>
        public static string ConfiguracionApp_ConnectionString_InitialCatalog {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionString_InitialCatalog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seguridad Integrada.
        /// </summary>
        public static string ConfiguracionApp_ConnectionString_IntegratedSecurity {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionString_IntegratedSecurity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string ConfiguracionApp_ConnectionString_SecurityPassword {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionString_SecurityPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        public static string ConfiguracionApp_ConnectionString_SecurityUserName {
            get {
                return ResourceManager.GetString("ConfiguracionApp_ConnectionString_SecurityUserName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Debe reiniciar la aplicación para que los cambios tengan efecto..
        /// </summary>
        public static string ConfiguracionApp_RestarApplication {
            get {
                return ResourceManager.GetString("ConfiguracionApp_RestarApplication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Probar Conexión.
        /// </summary>
        public static string ConfiguracionApp_TestConnection {
            get {
                return ResourceManager.GetString("ConfiguracionApp_TestConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuración de la Aplicación.
        /// </summary>
        public static string ConfiguracionApp_Title {
            get {
                return ResourceManager.GetString("ConfiguracionApp_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Complete los ingredientes para continuar..
        /// </summary>
        public static string ConfiguracionSKUEmpresa_ComponenteEmpty {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_ComponenteEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edición Masiva.
        /// </summary>
        public static string ConfiguracionSKUEmpresa_EdicionMasiva {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_EdicionMasiva", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Presione el link &quot;.
        /// </summary>
        public static string ConfiguracionSKUEmpresa_LinkEditarProd1 {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_LinkEditarProd1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &quot; para editar el Producto..
        /// </summary>
        public static string ConfiguracionSKUEmpresa_LinkEditarProd2 {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_LinkEditarProd2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Presione el link &quot;.
        /// </summary>
        public static string ConfiguracionSKUEmpresa_LinkModificar1 {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_LinkModificar1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &quot; y al confirmar podrá cambiar las propiedades del Producto y sus Items (SKUs). Deberá determinar si quiere que el costo de los Items (SKUs) vuelva a calcularse..
        /// </summary>
        public static string ConfiguracionSKUEmpresa_LinkModificar2 {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_LinkModificar2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Si los cambios se guardan, los datos se recargarán con la información del producto seleccionado.
        ///¿Desea continuar?.
        /// </summary>
        public static string ConfiguracionSKUEmpresa_ProductoChanged_ReloadData {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_ProductoChanged_ReloadData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No se permite seleccionar este producto, el mismo no pertenece a la talleria seleccionada..
        /// </summary>
        public static string ConfiguracionSKUEmpresa_ProductoSinTalleria {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresa_ProductoSinTalleria", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Costo de los nuevos Ítems.
        /// </summary>
        public static string ConfiguracionSKUEmpresaAddSKUs_CostoArticulos {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresaAddSKUs_CostoArticulos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temporada de los Ítems.
        /// </summary>
        public static string ConfiguracionSKUEmpresaAddSKUs_TemporadaPopupTile {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresaAddSKUs_TemporadaPopupTile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Creacion Masiva de Items.
        /// </summary>
        public static string ConfiguracionSKUEmpresaAddSKUs_Title {
            get {
                return ResourceManager.GetString("ConfiguracionSKUEmpresaAddSKUs_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Categorías.
        /// </summary>
        public static string ConfiguracionStocks_Categorias {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_Categorias", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Por Centro Costo.
        /// </summary>
        public static string ConfiguracionStocks_GridGroup {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_GridGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Importar desde Excel.
        /// </summary>
        public static string ConfiguracionStocks_ImportConfig {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_ImportConfig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No hay SKUs seleccionados.
        /// </summary>
        public static string ConfiguracionStocks_NoSKU {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_NoSKU", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El stock máximo no puede ser menor que el punto pedido de {0} artículos - {1}.
        /// </summary>
        public static string ConfiguracionStocks_StockMaximoMenorPuntoPedido {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_StockMaximoMenorPuntoPedido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to El stock mínimo no puede ser mayor que el punto pedido en {0} artículos - {1}.
        /// </summary>
        public static string ConfiguracionStocks_StockMinimoMayorPuntoPedido {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_StockMinimoMayorPuntoPedido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuración de Stocks.
        /// </summary>
        public static string ConfiguracionStocks_Title {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verifique los siguientes errores antes de poder guardar.
        /// </summary>
        public static string ConfiguracionStocks_ValidationErrors {
            get {
                return ResourceManager.GetString("ConfiguracionStocks_ValidationErrors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Presione el link &quot;.
        /// </summary>
        public static string ConfiguracionTarjeta_LinkModificar1 {
            get {
                return ResourceManager.GetString("ConfiguracionTarjeta_LinkModificar1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &quot; para modificar los datos de la Tarjeta..
        /// </summary>
        public static string ConfiguracionTarjeta_LinkModificar2 {
            get {
                return ResourceManager.GetString("ConfiguracionTarjeta_LinkModificar2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Movimientos a Confirmar.
        /// </summary>
        public static string ConfirmarMovHoldPopup_Title {
            get {
                return ResourceManager.GetString("ConfirmarMovHoldPopup_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Costo Prom.
        /// </summary>
        public static string ConsolidadoStockAFecha_ColumnCostoVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnCostoVenta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Precio Vta.
        /// </summary>
        public static string ConsolidadoStockAFecha_ColumnPrecioVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnPrecioVenta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stock Vta.
        /// </summary>
        public static string ConsolidadoStockAFecha_ColumnSaldoVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnSaldoVenta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Artículo bloqueado para ventas.
        /// </summary>
        public static string ConsultaArticulo_ArticuloBloqueadoVenta {
            get {
                return ResourceManager.GetString("ConsultaArticulo_ArticuloBloqueadoVenta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No se ha encontrado ningún SKU a través del código escrito..
        /// </summary>
        public static string ConsultaArticulo_CodeNotFound_SKUEmpresa {
            get {
                return ResourceManager.GetString("ConsultaArticulo_CodeNotFound_SKUEmpresa", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to T.R..
        /// </summary>
        public static string ConsultaEntradaSalida_ColTipoRegistro {
            get {
                return ResourceManager.GetString("ConsultaEntradaSalida_ColTipoRegistro", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Consulta Entrada - Salida.
        /// </summary>
        public static string ConsultaEntradaSalida_Title {
            get {
                return ResourceManager.GetString("ConsultaEntradaSalida_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Consultar.
        /// </summary>
        public static string ConsultaGralStock_BtnConsultar {
            get {
                return ResourceManager.GetString("ConsultaGralStock_BtnConsultar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mostrar precio.
        /// </summary>
        public static string ConsultaGralStock_MostrarPrecio {
            get {
                return ResourceManager.GetString("ConsultaGralStock_MostrarPrecio", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Consultar Stock.
        /// </summary>
        public static string ConsultaGralStock_Title {
            get {
                return ResourceManager.GetString("ConsultaGralStock_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fecha de Movimientos.
        /// </summary>
        public static string ConsultaMovimientoCaja_ModificarFechaMovManuales {
            get {
                return ResourceManager.GetString("ConsultaMovimientoCaja_ModificarFechaMovManuales", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ha ocurrido un error al modificar las fecha de los movimientos..
        /// </summary>
        public static string ConsultaMovimientosCaja_ErrorModificarFecha {
            get {
                return ResourceManager.GetString("ConsultaMovimientosCaja_ErrorModificarFecha", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extornado.
        /// </summary>
        public static string ConsultaMovimientosCaja_ExtornadoTip {
            get {
                return ResourceManager.GetString("ConsultaMovimientosCaja_ExtornadoTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ID Caja | ID aper. | ID Cierre.
        /// </summary>
        public static string ConsultaMovimientosCaja_ReferenciaAperturaCaja {
            get {
                return ResourceManager.GetString("ConsultaMovimientosCaja_ReferenciaAperturaCaja", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Consulta de Movimientos de Caja.
        /// </summary>
        public static string ConsultaMovimientosCaja_Title {
            get {
                return ResourceManager.GetString("ConsultaMovimientosCaja_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Poner Auditada ahora.
        /// </summary>
        public static string ControlDescuentos_BtnAuditarTip {
            get {
                return ResourceManager.GetString("ControlDescuentos_BtnAuditarTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Marcar como no Auditada.
        /// </summary>
        public static string ControlDescuentos_BtnDesaditarTip {
            get {
                return ResourceManager.GetString("ControlDescuentos_BtnDesaditarTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Auditado.
        /// </summary>
        public static string ControlDescuentos_ColAuditado {
            get {
                return ResourceManager.GetString("ControlDescuentos_ColAuditado", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Importe Productos.
        /// </summary>
        public static string ControlDescuentos_ColImporteProductosConDtosLineasConSigno {
            get {
                return ResourceManager.GetString("ControlDescuentos_ColImporteProductosConDtosLineasConSigno", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Promociones.
        /// </summary>
        public static string ControlDescuentos_ColPromociones {
            get {
                return ResourceManager.GetString("ControlDescuentos_ColPromociones", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Desc. Arts. en Línea.
        /// </summary>
        public static string ControlDescuentos_ColTotalDescuentosArticulosConSigno {
            get {
                return ResourceManager.GetString("ControlDescuentos_ColTotalDescuentosArticulosConSigno", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Desc. en Documento.
        /// </summary>
        public static string ControlDescuentos_ColTotalDescuentosMontoConSigno {
            get {
                return ResourceManager.GetString("ControlDescuentos_ColTotalDescuentosMontoConSigno", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abs. por el Banco.
        /// </summary>
        public static string ControlDescuentos_DtoAbsBanco {
            get {
                return ResourceManager.GetString("ControlDescuentos_DtoAbsBanco", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abs. por la Empresa.
        /// </summary>
        public static string ControlDescuentos_DtoAbsEmpresa {
            get {
                return ResourceManager.GetString("ControlDescuentos_DtoAbsEmpresa", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (Ningún Descuento Específico).
        /// </summary>
        public static string ControlDescuentos_FiltroDesc_Especifico {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroDesc_Especifico", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (Ninguna promoción).
        /// </summary>
        public static string ControlDescuentos_FiltroDesc_Especifico_DescPromos {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroDesc_Especifico_DescPromos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (Ninguna tarjeta).
        /// </summary>
        public static string ControlDescuentos_FiltroDesc_Especifico_DescTarjetas {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroDesc_Especifico_DescTarjetas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (Ningún descuento al validar).
        /// </summary>
        public static string ControlDescuentos_FiltroDesc_Especifico_DescUsuario {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroDesc_Especifico_DescUsuario", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (Cualquier Documento).
        /// </summary>
        public static string ControlDescuentos_FiltroDesc_Factura_Cualquiera {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroDesc_Factura_Cualquiera", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (Cualquier Artículo).
        /// </summary>
        public static string ControlDescuentos_FiltroDesc_Linea_Cualquiera {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroDesc_Linea_Cualquiera", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filtros.
        /// </summary>
        public static string ControlDescuentos_Filtros {
            get {
                return ResourceManager.GetString("ControlDescuentos_Filtros", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sólo mostrar los que tienen Pendiente Auditar.
        /// </summary>
        public static string ControlDescuentos_FiltroSoloAuditar {
            get {
                return ResourceManager.GetString("ControlDescuentos_FiltroSoloAuditar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Por Artículo.
        /// </summary>
        public static string ControlDescuentos_TabArticulo {
            get {
                return ResourceManager.GetString("ControlDescuentos_TabArticulo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Por Documento.
        /// </summary>
        public static string ControlDescuentos_TabDocumento {
            get {
                return ResourceManager.GetString("ControlDescuentos_TabDocumento", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Control de Descuentos.
        /// </summary>
        public static string ControlDescuentos_Title {
            get {
                return ResourceManager.GetString("ControlDescuentos_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ver.
        /// </summary>
        public static string ConulatArts_VerLink {
            get {
                return ResourceManager.GetString("ConulatArts_VerLink", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ítems del Mismo Producto.
        /// </summary>
        public static string ConultaArts_OtherSKUsProducto {
            get {
                return ResourceManager.GetString("ConultaArts_OtherSKUsProducto", resourceCulture);
            }
        }
    }
}
