/*
 * String constants naming stored parameters (ParametrosCodes) and the codes of values a parameter
 * may take (ParametrosValues). Each value is produced by nameof, so it equals the constant's own
 * name. Renaming a constant therefore changes the code it matches. Because these are const, their
 * strings are compiled into every assembly that uses them, so a changed value only takes effect
 * once those assemblies are rebuilt.
 */
namespace IPoint.Commons.Properties
{
    // A parameter's code is its name (Parametro.Codigo).
    public static partial class ParametrosCodes
    {
        /// <summary>
        /// The value is the text "ADJUNTOS_INCRUSTADOS" itself; any stored Parametro.Codigo must
        /// match it exactly.
        /// </summary>
        public const string ADJUNTOS_INCRUSTADOS = nameof(ADJUNTOS_INCRUSTADOS);
        public const string BUSQUEDA_PROD_INCL_CATEGORIAS = nameof(BUSQUEDA_PROD_INCL_CATEGORIAS);
        public const string BUSQUEDA_PROD_INCL_PRECIOS = nameof(BUSQUEDA_PROD_INCL_PRECIOS);
        public const string BUSQUEDA_PROD_INCL_STOCK = nameof(BUSQUEDA_PROD_INCL_STOCK);
        public const string CANTIDAD_DECIMALES_AL_FACTURAR = nameof(CANTIDAD_DECIMALES_AL_FACTURAR);
        public const string CARGAR_HORA_ACTUAL_ENTRADA_SALIDA = nameof(CARGAR_HORA_ACTUAL_ENTRADA_SALIDA);
        public const string CHECK_UPDATE_INTERVAL = nameof(CHECK_UPDATE_INTERVAL);
        public const string COMPANY_SUPPORT_MAIL = nameof(COMPANY_SUPPORT_MAIL);
        public const string DIR_DLLS_EXTENSION = nameof(DIR_DLLS_EXTENSION);
        public const string ENABLE_BETA_FUNCTIONS = nameof(ENABLE_BETA_FUNCTIONS);
        public const string FACTURACION_POS_FACTURA_SUSPENDIDA = nameof(FACTURACION_POS_FACTURA_SUSPENDIDA);
        public const string FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA = nameof(FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA);
        public const string IMPRIMIR_ETIQUETA_PASAJE_CALIDAD_DEFAULT = nameof(IMPRIMIR_ETIQUETA_PASAJE_CALIDAD_DEFAULT);
        public const string LIMITE_COMPRA_EMPLEADOS_IMPORTE = nameof(LIMITE_COMPRA_EMPLEADOS_IMPORTE);
        public const string LIMITE_COMPRA_EMPLEADOS_UNIDADES = nameof(LIMITE_COMPRA_EMPLEADOS_UNIDADES);
        /// <summary>
        /// The MAIL_CONFIG_ codes are separate parameters; they share only a name prefix.
        /// </summary>
        public const string MAIL_CONFIG_ADDRESS = nameof(MAIL_CONFIG_ADDRESS);
        public const string MAIL_CONFIG_FROM_DISPLAY_NAME = nameof(MAIL_CONFIG_FROM_DISPLAY_NAME);
        public const string MAIL_CONFIG_PASSWORD = nameof(MAIL_CONFIG_PASSWORD);
        public const string MAIL_CONFIG_SMTP_PORT = nameof(MAIL_CONFIG_SMTP_PORT);
        public const string MAIL_CONFIG_SMTP_SERVER = nameof(MAIL_CONFIG_SMTP_SERVER);
        public const string MAIL_CONFIG_SSL = nameof(MAIL_CONFIG_SSL);
        public const string NOMBRE_SISTEMA_AUTORIZACION_TC_EXTERNA = nameof(NOMBRE_SISTEMA_AUTORIZACION_TC_EXTERNA);
        public const string PEDIDO_REPOSICION_SUC_ORIGEN = nameof(PEDIDO_REPOSICION_SUC_ORIGEN);
        public const string PEDIR_AUTORIZACION_CONTROL_HORARIO = nameof(PEDIR_AUTORIZACION_CONTROL_HORARIO);
        public const string PROMOCIONES_ENABLED = nameof(PROMOCIONES_ENABLED);
        public const string PROVEEDOR_CODIGO_AUTO = nameof(PROVEEDOR_CODIGO_AUTO);
        public const string PROVEEDOR_NUM_CONTABILIDAD_AUTO = nameof(PROVEEDOR_NUM_CONTABILIDAD_AUTO);
        public const string SELECCION_TIPO_CLIENTE_POR_DEFECTO = nameof(SELECCION_TIPO_CLIENTE_POR_DEFECTO);
        public const string SHOW_PRODUCT_IMAGES_DEFAULT = nameof(SHOW_PRODUCT_IMAGES_DEFAULT);
        public const string TEXTO_ENVIO_FACTURA_POR_MAIL = nameof(TEXTO_ENVIO_FACTURA_POR_MAIL);
        public const string URL_DLLS_EXTENSION = nameof(URL_DLLS_EXTENSION);
        public const string WS_USUARIO = nameof(WS_USUARIO);
    }

    // Codes of the values a list parameter may take (ParametroValor.Codigo).
    public static partial class ParametrosValues
    {
        /// <summary>
        /// The value is the whole name, parameter prefix included, so the stored
        /// ParametroValor.Codigo must carry that prefix too.
        /// </summary>
        public const string ADJUNTOS_INCRUSTADOS_PdfAdjuntos = nameof(ADJUNTOS_INCRUSTADOS_PdfAdjuntos);
        /// <summary>
        /// These three value codes carry no parameter prefix; the value is just the bare name.
        /// </summary>
        public const string CLIENTE_MAYORISTA = nameof(CLIENTE_MAYORISTA);
        public const string CLIENTE_RETAIL = nameof(CLIENTE_RETAIL);
        public const string EMPLEADO = nameof(EMPLEADO);
    }
}
