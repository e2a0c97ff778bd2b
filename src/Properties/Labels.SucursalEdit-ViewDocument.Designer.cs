#pragma warning disable 1591

namespace BeldeVik.Properties {
    
    
    public partial class Labels {
        public static string SucursalEdit_EmptyPOSCajaAcumula
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_EmptyPOSCajaAcumula", resourceCulture);
            }
        }
        public static string SucursalEdit_EmptyTipodocFactDefault
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_EmptyTipodocFactDefault", resourceCulture);
            }
        }
        public static string SucursalEdit_ExcepcionesEmpleadosTab
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ExcepcionesEmpleadosTab", resourceCulture);
            }
        }
        public static string SucursalEdit_GrupoSucursal_ToolTip
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_GrupoSucursal_ToolTip", resourceCulture);
            }
        }
        public static string SucursalEdit_GuardarCambiosParaReplicarListaPrecios
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_GuardarCambiosParaReplicarListaPrecios", resourceCulture);
            }
        }
        public static string SucursalEdit_Imagen
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_Imagen", resourceCulture);
            }
        }
        public static string SucursalEdit_ImagenDoc
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ImagenDoc", resourceCulture);
            }
        }
        public static string SucursalEdit_LimitarStock
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_LimitarStock", resourceCulture);
            }
        }
        public static string SucursalEdit_ListasPrecio
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ListasPrecio", resourceCulture);
            }
        }
        public static string SucursalEdit_MensajesFacturacion
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_MensajesFacturacion", resourceCulture);
            }
        }
        public static string SucursalEdit_MiDisponible
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_MiDisponible", resourceCulture);
            }
        }
        public static string SucursalEdit_MostrarPorcentaje
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_MostrarPorcentaje", resourceCulture);
            }
        }
        public static string SucursalEdit_MostrarSucursal
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_MostrarSucursal", resourceCulture);
            }
        }
        public static string SucursalEdit_OtrosDatosTab
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_OtrosDatosTab", resourceCulture);
            }
        }
        public static string SucursalEdit_PorcentajeErroneo
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_PorcentajeErroneo", resourceCulture);
            }
        }
        public static string SucursalEdit_POS
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_POS", resourceCulture);
            }
        }
        public static string SucursalEdit_POSyCajasTab
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_POSyCajasTab", resourceCulture);
            }
        }
        public static string SucursalEdit_ReallyConfirmCopyListaPrecios
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ReallyConfirmCopyListaPrecios", resourceCulture);
            }
        }
        public static string SucursalEdit_ReplicarListaPrecio_Tittle
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ReplicarListaPrecio_Tittle", resourceCulture);
            }
        }
        public static string SucursalEdit_ReplicarListaPrecioConfirmacion
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ReplicarListaPrecioConfirmacion", resourceCulture);
            }
        }
        public static string SucursalEdit_ReplicarOtrasSucursales
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_ReplicarOtrasSucursales", resourceCulture);
            }
        }
        public static string SucursalEdit_StockEntreSucursales
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_StockEntreSucursales", resourceCulture);
            }
        }
        public static string SucursalEdit_TipDepositos
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_TipDepositos", resourceCulture);
            }
        }
        public static string SucursalEdit_TipLimiteSucursales
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_TipLimiteSucursales", resourceCulture);
            }
        }
        public static string SucursalEdit_TipListaPrecios
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_TipListaPrecios", resourceCulture);
            }
        }
        public static string SucursalEdit_Title
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_Title", resourceCulture);
            }
        }
        public static string SucursalEdit_VerPorcentaje
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_VerPorcentaje", resourceCulture);
            }
        }
        public static string SucursalEdit_VerSucursal
        {
            get
            {
                return ResourceManager.GetString("SucursalEdit_VerSucursal", resourceCulture);
            }
        }
        public static string SucursalSelection_ListasDePreciosReplicadas
        {
            get
            {
                return ResourceManager.GetString("SucursalSelection_ListasDePreciosReplicadas", resourceCulture);
            }
        }
        public static string Temporada_Codigo
        {
            get
            {
                return ResourceManager.GetString("Temporada_Codigo", resourceCulture);
            }
        }
        public static string TipoImpresionEnum_Custom
        {
            get
            {
                return ResourceManager.GetString("TipoImpresionEnum_Custom", resourceCulture);
            }
        }
        public static string TipoImpresionEnum_Reporte
        {
            get
            {
                return ResourceManager.GetString("TipoImpresionEnum_Reporte", resourceCulture);
            }
        }
        public static string TipoMedioPago_HabilitadoDeposito
        {
            get
            {
                return ResourceManager.GetString("TipoMedioPago_HabilitadoDeposito", resourceCulture);
            }
        }
        public static string TitleDetalles
        {
            get
            {
                return ResourceManager.GetString("TitleDetalles", resourceCulture);
            }
        }
        public static string ToolTip_CambiarImagenProducto
        {
            get
            {
                return ResourceManager.GetString("ToolTip_CambiarImagenProducto", resourceCulture);
            }
        }
        public static string TopesDescuentoEmpleados_Title
        {
            get
            {
                return ResourceManager.GetString("TopesDescuentoEmpleados_Title", resourceCulture);
            }
        }
        public static string TotalMonto
        {
            get
            {
                return ResourceManager.GetString("TotalMonto", resourceCulture);
            }
        }
        public static string UnidadGestionSelection_SelectUnidadGestion
        {
            get
            {
                return ResourceManager.GetString("UnidadGestionSelection_SelectUnidadGestion", resourceCulture);
            }
        }
        public static string UnidadGestionSelection_Title
        {
            get
            {
                return ResourceManager.GetString("UnidadGestionSelection_Title", resourceCulture);
            }
        }
        public static string VariableNegocioSelection_ColumnName_Promociones
        {
            get
            {
                return ResourceManager.GetString("VariableNegocioSelection_ColumnName_Promociones", resourceCulture);
            }
        }
        public static string VariablesNegocioSelection_SinUtilizar
        {
            get
            {
                return ResourceManager.GetString("VariablesNegocioSelection_SinUtilizar", resourceCulture);
            }
        }
        public static string VerCategoriasDe
        {
            get
            {
                return ResourceManager.GetString("VerCategoriasDe", resourceCulture);
            }
        }
        public static string ViewDocument
        {
            get
            {
                return ResourceManager.GetString("ViewDocument", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
