namespace BeldeVik.Properties {
    public partial class Labels {

        public static string MtoCodigosBarra_Title {
            get {
                return ResourceManager.GetString("MtoCodigosBarra_Title", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistema_ValidateCodigoExterno {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistema_ValidateCodigoExterno", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistema_ValidateCodigoInterno {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistema_ValidateCodigoInterno", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistema_ValidateEntidad {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistema_ValidateEntidad", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistema_ValidateExistsCodigoBanco {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistema_ValidateExistsCodigoBanco", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistema_ValidateExistsCodigoTarjeta {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistema_ValidateExistsCodigoTarjeta", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistema_ValidateSistemaExterno {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistema_ValidateSistemaExterno", resourceCulture);
            }
        }

        public static string MtoCodigosConversionSistemas_Title {
            get {
                return ResourceManager.GetString("MtoCodigosConversionSistemas_Title", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_CategoriaCodigos {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_CategoriaCodigos", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_CategoriaValores {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_CategoriaValores", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_Empresa {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_Empresa", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_NOW {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_NOW", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_POS {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_POS", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_Sucursal {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_Sucursal", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Constantes_Usuario {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Constantes_Usuario", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_GenerarParametros {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_GenerarParametros", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_ParametrosTip {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_ParametrosTip", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_RolesAutorizados {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_RolesAutorizados", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Test {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Test", resourceCulture);
            }
        }

        public static string MtoConsultaSQL_Title {
            get {
                return ResourceManager.GetString("MtoConsultaSQL_Title", resourceCulture);
            }
        }

        public static string MtoConversionUnidades_Title {
            get {
                return ResourceManager.GetString("MtoConversionUnidades_Title", resourceCulture);
            }
        }

        public static string MtoCotizaciones_Cotizaciones {
            get {
                return ResourceManager.GetString("MtoCotizaciones_Cotizaciones", resourceCulture);
            }
        }

        public static string MtoCotizaciones_Gadget {
            get {
                return ResourceManager.GetString("MtoCotizaciones_Gadget", resourceCulture);
            }
        }

        public static string MtoCotizaciones_Monedas {
            get {
                return ResourceManager.GetString("MtoCotizaciones_Monedas", resourceCulture);
            }
        }

        public static string MtoCotizaciones_Nueva {
            get {
                return ResourceManager.GetString("MtoCotizaciones_Nueva", resourceCulture);
            }
        }

        public static string MtoCotizaciones_NullFecha {
            get {
                return ResourceManager.GetString("MtoCotizaciones_NullFecha", resourceCulture);
            }
        }

        public static string MtoCotizaciones_TipCotizacionRespectoMonedaLocal {
            get {
                return ResourceManager.GetString("MtoCotizaciones_TipCotizacionRespectoMonedaLocal", resourceCulture);
            }
        }

        public static string MtoCotizaciones_Title {
            get {
                return ResourceManager.GetString("MtoCotizaciones_Title", resourceCulture);
            }
        }

        public static string MtoCotizacionInterbancaria_Title {
            get {
                return ResourceManager.GetString("MtoCotizacionInterbancaria_Title", resourceCulture);
            }
        }

        public static string MtoCuentasContables_AuxiliarSucursal {
            get {
                return ResourceManager.GetString("MtoCuentasContables_AuxiliarSucursal", resourceCulture);
            }
        }

        public static string MtoCuentasContables_CCSucursal {
            get {
                return ResourceManager.GetString("MtoCuentasContables_CCSucursal", resourceCulture);
            }
        }

        public static string MtoCuentasContables_Existentes {
            get {
                return ResourceManager.GetString("MtoCuentasContables_Existentes", resourceCulture);
            }
        }

        public static string MtoCuentasContables_TipTagAuxiliar {
            get {
                return ResourceManager.GetString("MtoCuentasContables_TipTagAuxiliar", resourceCulture);
            }
        }

        public static string MtoCuentasContables_TipTagCentroCostos {
            get {
                return ResourceManager.GetString("MtoCuentasContables_TipTagCentroCostos", resourceCulture);
            }
        }

        public static string MtoCuentasContables_Title {
            get {
                return ResourceManager.GetString("MtoCuentasContables_Title", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_AgregarCampo {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_AgregarCampo", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_BajarCampo {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_BajarCampo", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_CamposDisponibles {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_CamposDisponibles", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_CamposSeleccionados {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_CamposSeleccionados", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_CantCampos {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_CantCampos", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_EliminarCampo {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_EliminarCampo", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_ExportTemplate {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_ExportTemplate", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_IgnoreField {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_IgnoreField", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_SubirCampo {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_SubirCampo", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_Test {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_Test", resourceCulture);
            }
        }

        public static string MtoDataImportFormat_Title {
            get {
                return ResourceManager.GetString("MtoDataImportFormat_Title", resourceCulture);
            }
        }

        public static string MtoDataImportFormatPreview_Title {
            get {
                return ResourceManager.GetString("MtoDataImportFormatPreview_Title", resourceCulture);
            }
        }

        public static string MtoEmpresas_Configuracion {
            get {
                return ResourceManager.GetString("MtoEmpresas_Configuracion", resourceCulture);
            }
        }

        public static string MtoEmpresas_DatosBasicos {
            get {
                return ResourceManager.GetString("MtoEmpresas_DatosBasicos", resourceCulture);
            }
        }

        public static string MtoEmpresas_Direccion {
            get {
                return ResourceManager.GetString("MtoEmpresas_Direccion", resourceCulture);
            }
        }

        public static string MtoEmpresas_EditDireccion {
            get {
                return ResourceManager.GetString("MtoEmpresas_EditDireccion", resourceCulture);
            }
        }

        public static string MtoEmpresas_EmptyDireccion {
            get {
                return ResourceManager.GetString("MtoEmpresas_EmptyDireccion", resourceCulture);
            }
        }

        public static string MtoEmpresas_FranquiciasTitle {
            get {
                return ResourceManager.GetString("MtoEmpresas_FranquiciasTitle", resourceCulture);
            }
        }

        public static string MtoEmpresas_GadgetCotizaciones {
            get {
                return ResourceManager.GetString("MtoEmpresas_GadgetCotizaciones", resourceCulture);
            }
        }

        public static string MtoEmpresas_Logo {
            get {
                return ResourceManager.GetString("MtoEmpresas_Logo", resourceCulture);
            }
        }

        public static string MtoEmpresas_Moneda {
            get {
                return ResourceManager.GetString("MtoEmpresas_Moneda", resourceCulture);
            }
        }

        public static string MtoEmpresas_RemoveDireccion {
            get {
                return ResourceManager.GetString("MtoEmpresas_RemoveDireccion", resourceCulture);
            }
        }

        public static string MtoEmpresas_Title {
            get {
                return ResourceManager.GetString("MtoEmpresas_Title", resourceCulture);
            }
        }

        public static string MtoEstructuras_Categorias {
            get {
                return ResourceManager.GetString("MtoEstructuras_Categorias", resourceCulture);
            }
        }

        public static string MtoEstructuras_ConfigCodBarras {
            get {
                return ResourceManager.GetString("MtoEstructuras_ConfigCodBarras", resourceCulture);
            }
        }

        public static string MtoEstructuras_DragDropTip {
            get {
                return ResourceManager.GetString("MtoEstructuras_DragDropTip", resourceCulture);
            }
        }

        public static string MtoEstructuras_Estructura {
            get {
                return ResourceManager.GetString("MtoEstructuras_Estructura", resourceCulture);
            }
        }

        public static string MtoEstructuras_SelectValores {
            get {
                return ResourceManager.GetString("MtoEstructuras_SelectValores", resourceCulture);
            }
        }

        public static string MtoEstructuras_Title {
            get {
                return ResourceManager.GetString("MtoEstructuras_Title", resourceCulture);
            }
        }

        public static string MtoEstructuras_Unidades {
            get {
                return ResourceManager.GetString("MtoEstructuras_Unidades", resourceCulture);
            }
        }

        public static string MtoEstructuras_Valores {
            get {
                return ResourceManager.GetString("MtoEstructuras_Valores", resourceCulture);
            }
        }

        public static string MtoEstructuras_ValoresHeredados {
            get {
                return ResourceManager.GetString("MtoEstructuras_ValoresHeredados", resourceCulture);
            }
        }

        public static string MtoFallas_NuevoTipo {
            get {
                return ResourceManager.GetString("MtoFallas_NuevoTipo", resourceCulture);
            }
        }

        public static string MtoFallas_Title {
            get {
                return ResourceManager.GetString("MtoFallas_Title", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_ChangeEmpresaConfirmation {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_ChangeEmpresaConfirmation", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_ComisionesHeader {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_ComisionesHeader", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_ComisionesRepetidas {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_ComisionesRepetidas", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_PtajeComision_Validate {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_PtajeComision_Validate", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_PtajeTerceros_Validate {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_PtajeTerceros_Validate", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_ReglaComision {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_ReglaComision", resourceCulture);
            }
        }

        public static string MtoGrupoReglasComisiones_Title {
            get {
                return ResourceManager.GetString("MtoGrupoReglasComisiones_Title", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_ChangeEmpresaConfirmation {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_ChangeEmpresaConfirmation", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_CircularidadDeshabilitacionPromos {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_CircularidadDeshabilitacionPromos", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_DeshabilitacionOrdenMenor {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_DeshabilitacionOrdenMenor", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_EjecutarGrupoReglas {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_EjecutarGrupoReglas", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_PromocioneHeader {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_PromocioneHeader", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_Sucursales {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_Sucursales", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_TestReglas {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_TestReglas", resourceCulture);
            }
        }

        public static string MtoGrupoReglasPromociones_Title {
            get {
                return ResourceManager.GetString("MtoGrupoReglasPromociones_Title", resourceCulture);
            }
        }

        public static string MtoGrupoRelgasComisiones_ComisionesEnCero {
            get {
                return ResourceManager.GetString("MtoGrupoRelgasComisiones_ComisionesEnCero", resourceCulture);
            }
        }

        public static string MtoGruposSucursales_Existentes {
            get {
                return ResourceManager.GetString("MtoGruposSucursales_Existentes", resourceCulture);
            }
        }

        public static string MtoGruposSucursales_SucursalDuplicada {
            get {
                return ResourceManager.GetString("MtoGruposSucursales_SucursalDuplicada", resourceCulture);
            }
        }

        public static string MtoGruposSucursales_Title {
            get {
                return ResourceManager.GetString("MtoGruposSucursales_Title", resourceCulture);
            }
        }

        public static string MtoIdTarjetasBanco_Title {
            get {
                return ResourceManager.GetString("MtoIdTarjetasBanco_Title", resourceCulture);
            }
        }

        public static string MtoImagenes_Existentes {
            get {
                return ResourceManager.GetString("MtoImagenes_Existentes", resourceCulture);
            }
        }

        public static string MtoImagenes_LoadError {
            get {
                return ResourceManager.GetString("MtoImagenes_LoadError", resourceCulture);
            }
        }

        public static string MtoImpuestos_Title {
            get {
                return ResourceManager.GetString("MtoImpuestos_Title", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Comun {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Comun", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_ComunTip {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_ComunTip", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Porcentaje {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_Porcentaje", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_PorcentajeTip {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_Popup_Factor_PorcentajeTip", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPrecios {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPrecios", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPreciosTip {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_Popup_SobreescribirPreciosTip", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarPreciosOtraLista_PopupTitle {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarPreciosOtraLista_PopupTitle", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgregarSKUs {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgregarSKUs", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AgruparProducto {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AgruparProducto", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AplicarEmpty {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AplicarEmpty", resourceCulture);
            }
        }

        public static string MtoListaPrecios_AsignarListaPrecioSucursal {
            get {
                return ResourceManager.GetString("MtoListaPrecios_AsignarListaPrecioSucursal", resourceCulture);
            }
        }

        public static string MtoListaPrecios_CantArtículos {
            get {
                return ResourceManager.GetString("MtoListaPrecios_CantArtículos", resourceCulture);
            }
        }

        public static string MtoListaPrecios_ChangeTipoPreciosWaring {
            get {
                return ResourceManager.GetString("MtoListaPrecios_ChangeTipoPreciosWaring", resourceCulture);
            }
        }

        public static string MtoListaPrecios_ChangeToNullListaBase_WithTipoPorcentaje {
            get {
                return ResourceManager.GetString("MtoListaPrecios_ChangeToNullListaBase_WithTipoPorcentaje", resourceCulture);
            }
        }

        public static string MtoListaPrecios_Datos {
            get {
                return ResourceManager.GetString("MtoListaPrecios_Datos", resourceCulture);
            }
        }

        public static string MtoListaPrecios_DeleteEmpty {
            get {
                return ResourceManager.GetString("MtoListaPrecios_DeleteEmpty", resourceCulture);
            }
        }

        public static string MtoListaPrecios_EnviarSucursales {
            get {
                return ResourceManager.GetString("MtoListaPrecios_EnviarSucursales", resourceCulture);
            }
        }

        public static string MtoListaPrecios_IncluyeIVA {
            get {
                return ResourceManager.GetString("MtoListaPrecios_IncluyeIVA", resourceCulture);
            }
        }

        public static string MtoListaPrecios_InputType_Equals {
            get {
                return ResourceManager.GetString("MtoListaPrecios_InputType_Equals", resourceCulture);
            }
        }

        public static string MtoListaPrecios_InputType_Minus {
            get {
                return ResourceManager.GetString("MtoListaPrecios_InputType_Minus", resourceCulture);
            }
        }

        public static string MtoListaPrecios_InputType_Multiply {
            get {
                return ResourceManager.GetString("MtoListaPrecios_InputType_Multiply", resourceCulture);
            }
        }

        public static string MtoListaPrecios_InputType_Plus {
            get {
                return ResourceManager.GetString("MtoListaPrecios_InputType_Plus", resourceCulture);
            }
        }

        public static string MtoListaPrecios_ListaBaseEqualsActual {
            get {
                return ResourceManager.GetString("MtoListaPrecios_ListaBaseEqualsActual", resourceCulture);
            }
        }

        public static string MtoListaPrecios_SelectAllVisiblesProducto {
            get {
                return ResourceManager.GetString("MtoListaPrecios_SelectAllVisiblesProducto", resourceCulture);
            }
        }

        public static string MtoListaPrecios_SKUFilterTitle {
            get {
                return ResourceManager.GetString("MtoListaPrecios_SKUFilterTitle", resourceCulture);
            }
        }

        public static string MtoListaPrecios_SKUsWithoutPrecioFijo {
            get {
                return ResourceManager.GetString("MtoListaPrecios_SKUsWithoutPrecioFijo", resourceCulture);
            }
        }

        public static string MtoListaPrecios_SKUWithoutPrecioFijo {
            get {
                return ResourceManager.GetString("MtoListaPrecios_SKUWithoutPrecioFijo", resourceCulture);
            }
        }

        public static string MtoListaPrecios_TipoPreciosPorcentajeWithNoBase {
            get {
                return ResourceManager.GetString("MtoListaPrecios_TipoPreciosPorcentajeWithNoBase", resourceCulture);
            }
        }

        public static string MtoListaPrecios_Title {
            get {
                return ResourceManager.GetString("MtoListaPrecios_Title", resourceCulture);
            }
        }

        public static string MtoListaPrecios_UnselecteProdcuto {
            get {
                return ResourceManager.GetString("MtoListaPrecios_UnselecteProdcuto", resourceCulture);
            }
        }

        public static string MtoLugaresExhibicion_Title {
            get {
                return ResourceManager.GetString("MtoLugaresExhibicion_Title", resourceCulture);
            }
        }

        public static string MtoMediosPagoSucursal_Aceptados {
            get {
                return ResourceManager.GetString("MtoMediosPagoSucursal_Aceptados", resourceCulture);
            }
        }

        public static string MtoMediosPagoSucursal_Agregar {
            get {
                return ResourceManager.GetString("MtoMediosPagoSucursal_Agregar", resourceCulture);
            }
        }

        public static string MtoMediosPagoSucursal_Tip {
            get {
                return ResourceManager.GetString("MtoMediosPagoSucursal_Tip", resourceCulture);
            }
        }

        public static string MtoMediosPagoSucursal_TipoMedioPago {
            get {
                return ResourceManager.GetString("MtoMediosPagoSucursal_TipoMedioPago", resourceCulture);
            }
        }

        public static string MtoMediosPagoSucursal_Title {
            get {
                return ResourceManager.GetString("MtoMediosPagoSucursal_Title", resourceCulture);
            }
        }

        public static string MtoMonedas_Existentes {
            get {
                return ResourceManager.GetString("MtoMonedas_Existentes", resourceCulture);
            }
        }

        public static string MtoMonedas_Title {
            get {
                return ResourceManager.GetString("MtoMonedas_Title", resourceCulture);
            }
        }

        public static string MtoMotivosReimpresionDocumentos_Title {
            get {
                return ResourceManager.GetString("MtoMotivosReimpresionDocumentos_Title", resourceCulture);
            }
        }

        public static string MtoObjectivosSucursal_Title {
            get {
                return ResourceManager.GetString("MtoObjectivosSucursal_Title", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_Ano {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_Ano", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_EmptyAno {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_EmptyAno", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_EmptyPeriodo {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_EmptyPeriodo", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_GenerarObjMensuales {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_GenerarObjMensuales", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_GenerarObjPeriodo {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_GenerarObjPeriodo", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_GenerarObjPeriodo_Desde {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_GenerarObjPeriodo_Desde", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_GenerarObjPeriodo_Hasta {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_GenerarObjPeriodo_Hasta", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_TabMensuales {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_TabMensuales", resourceCulture);
            }
        }

        public static string MtoObjetivosSucursal_TabPeriodo {
            get {
                return ResourceManager.GetString("MtoObjetivosSucursal_TabPeriodo", resourceCulture);
            }
        }

        public static string MtoParametros_BusquedaParametros {
            get {
                return ResourceManager.GetString("MtoParametros_BusquedaParametros", resourceCulture);
            }
        }

        public static string MtoParametros_False {
            get {
                return ResourceManager.GetString("MtoParametros_False", resourceCulture);
            }
        }

        public static string MtoParametros_No {
            get {
                return ResourceManager.GetString("MtoParametros_No", resourceCulture);
            }
        }

        public static string MtoParametros_ParametroDuplicado {
            get {
                return ResourceManager.GetString("MtoParametros_ParametroDuplicado", resourceCulture);
            }
        }

        public static string MtoParametros_PorEstructura {
            get {
                return ResourceManager.GetString("MtoParametros_PorEstructura", resourceCulture);
            }
        }

        public static string MtoParametros_PorParametro {
            get {
                return ResourceManager.GetString("MtoParametros_PorParametro", resourceCulture);
            }
        }

        public static string MtoParametros_ShowOnlyRedefinidos {
            get {
                return ResourceManager.GetString("MtoParametros_ShowOnlyRedefinidos", resourceCulture);
            }
        }

        public static string MtoParametros_Si {
            get {
                return ResourceManager.GetString("MtoParametros_Si", resourceCulture);
            }
        }

        public static string MtoParametros_Title {
            get {
                return ResourceManager.GetString("MtoParametros_Title", resourceCulture);
            }
        }

        public static string MtoParametros_True {
            get {
                return ResourceManager.GetString("MtoParametros_True", resourceCulture);
            }
        }

        public static string MtoParametros_VerCostos {
            get {
                return ResourceManager.GetString("MtoParametros_VerCostos", resourceCulture);
            }
        }

        public static string MtoParametros_VerPrecios {
            get {
                return ResourceManager.GetString("MtoParametros_VerPrecios", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Aceptados {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Aceptados", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Agregar {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Agregar", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Cuotas_Plural {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Cuotas_Plural", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Cuotas_Singular {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Cuotas_Singular", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_RemovePlanWithPromocion {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_RemovePlanWithPromocion", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Tip {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Tip", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Tipo_PlanPagos {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Tipo_PlanPagos", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Tipo_PlanPromocion {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Tipo_PlanPromocion", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Tipo_Promocion {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Tipo_Promocion", resourceCulture);
            }
        }

        public static string MtoPlanesPagoSucursal_Title {
            get {
                return ResourceManager.GetString("MtoPlanesPagoSucursal_Title", resourceCulture);
            }
        }

        public static string MtoProductos_ChangeRequiereTalleFailed {
            get {
                return ResourceManager.GetString("MtoProductos_ChangeRequiereTalleFailed", resourceCulture);
            }
        }

        public static string MtoProductos_ChangeTalleria {
            get {
                return ResourceManager.GetString("MtoProductos_ChangeTalleria", resourceCulture);
            }
        }

        public static string MtoProductos_Talle {
            get {
                return ResourceManager.GetString("MtoProductos_Talle", resourceCulture);
            }
        }

        public static string MtoPropiedad_RegistrosProcesados {
            get {
                return ResourceManager.GetString("MtoPropiedad_RegistrosProcesados", resourceCulture);
            }
        }

        public static string MtoPropiedad_TokenBoxNullText {
            get {
                return ResourceManager.GetString("MtoPropiedad_TokenBoxNullText", resourceCulture);
            }
        }

        public static string MtoPropiedades_ActualizacionMasiva {
            get {
                return ResourceManager.GetString("MtoPropiedades_ActualizacionMasiva", resourceCulture);
            }
        }

        public static string MtoPropiedades_ActualizarMasivo {
            get {
                return ResourceManager.GetString("MtoPropiedades_ActualizarMasivo", resourceCulture);
            }
        }
    }
}
