namespace BeldeVik.Properties {
    public partial class Labels {
        
        public static string ConultaArts_ProductosRelacionadosTab {
            get {
                return ResourceManager.GetString("ConultaArts_ProductosRelacionadosTab", resourceCulture);
            }
        }
        
        public static string ConultaArts_ShowSKUsSinStockButton {
            get {
                return ResourceManager.GetString("ConultaArts_ShowSKUsSinStockButton", resourceCulture);
            }
        }
        
        public static string ConultaArts_ShowSKUsSinStockButton_desc {
            get {
                return ResourceManager.GetString("ConultaArts_ShowSKUsSinStockButton_desc", resourceCulture);
            }
        }
        
        public static string ConultaArts_Title {
            get {
                return ResourceManager.GetString("ConultaArts_Title", resourceCulture);
            }
        }
        
        public static string ConultaArts_ViewFichaProdcuto {
            get {
                return ResourceManager.GetString("ConultaArts_ViewFichaProdcuto", resourceCulture);
            }
        }
        
        public static string ConultaArts_ViewPreciosDetails {
            get {
                return ResourceManager.GetString("ConultaArts_ViewPreciosDetails", resourceCulture);
            }
        }
        
        public static string ConultaArts_ViewStockDetails {
            get {
                return ResourceManager.GetString("ConultaArts_ViewStockDetails", resourceCulture);
            }
        }
        
        public static string ConultaArts_ViewStockOtrasSucursales {
            get {
                return ResourceManager.GetString("ConultaArts_ViewStockOtrasSucursales", resourceCulture);
            }
        }
        
        public static string CuponesPromo_AutCuponesPromoDenied {
            get {
                return ResourceManager.GetString("CuponesPromo_AutCuponesPromoDenied", resourceCulture);
            }
        }
        
        public static string CuponesPromo_AutCuponesPromoTitle {
            get {
                return ResourceManager.GetString("CuponesPromo_AutCuponesPromoTitle", resourceCulture);
            }
        }
        
        public static string CuponesPromo_AutMostrarCodigosCuponesDenied {
            get {
                return ResourceManager.GetString("CuponesPromo_AutMostrarCodigosCuponesDenied", resourceCulture);
            }
        }
        
        public static string CuponesPromo_AutMostrarCodigosCuponesTitle {
            get {
                return ResourceManager.GetString("CuponesPromo_AutMostrarCodigosCuponesTitle", resourceCulture);
            }
        }
        
        public static string CuponPromoSelection_MostrarCodigos {
            get {
                return ResourceManager.GetString("CuponPromoSelection_MostrarCodigos", resourceCulture);
            }
        }
        
        public static string DataImport_InvalidFile {
            get {
                return ResourceManager.GetString("DataImport_InvalidFile", resourceCulture);
            }
        }
        
        public static string DataImport_MissingParameters {
            get {
                return ResourceManager.GetString("DataImport_MissingParameters", resourceCulture);
            }
        }
        
        public static string DatosEmpresaEdit_AddDireccion {
            get {
                return ResourceManager.GetString("DatosEmpresaEdit_AddDireccion", resourceCulture);
            }
        }
        
        public static string DatosEmpresaEdit_EditDireccion {
            get {
                return ResourceManager.GetString("DatosEmpresaEdit_EditDireccion", resourceCulture);
            }
        }
        
        public static string DatosEmpresaEdit_RemoveDireccion {
            get {
                return ResourceManager.GetString("DatosEmpresaEdit_RemoveDireccion", resourceCulture);
            }
        }
        
        public static string DebeIngresarAlgunArticulo {
            get {
                return ResourceManager.GetString("DebeIngresarAlgunArticulo", resourceCulture);
            }
        }
        
        public static string DebeIngresarCantidad {
            get {
                return ResourceManager.GetString("DebeIngresarCantidad", resourceCulture);
            }
        }
        
        public static string DepositoEdit_CantEstantes {
            get {
                return ResourceManager.GetString("DepositoEdit_CantEstantes", resourceCulture);
            }
        }
        
        public static string DepositoEdit_Datos {
            get {
                return ResourceManager.GetString("DepositoEdit_Datos", resourceCulture);
            }
        }
        
        public static string DepositoEdit_EditDireccion {
            get {
                return ResourceManager.GetString("DepositoEdit_EditDireccion", resourceCulture);
            }
        }
        
        public static string DepositoEdit_EstructuraBasica {
            get {
                return ResourceManager.GetString("DepositoEdit_EstructuraBasica", resourceCulture);
            }
        }
        
        public static string DepositoEdit_NewEstante {
            get {
                return ResourceManager.GetString("DepositoEdit_NewEstante", resourceCulture);
            }
        }
        
        public static string DepositoEdit_NewEstanteria {
            get {
                return ResourceManager.GetString("DepositoEdit_NewEstanteria", resourceCulture);
            }
        }
        
        public static string DepositoEdit_NewPasillo {
            get {
                return ResourceManager.GetString("DepositoEdit_NewPasillo", resourceCulture);
            }
        }
        
        public static string DepositoEdit_NewUbicacion {
            get {
                return ResourceManager.GetString("DepositoEdit_NewUbicacion", resourceCulture);
            }
        }
        
        public static string DepositoEdit_RemoveActual {
            get {
                return ResourceManager.GetString("DepositoEdit_RemoveActual", resourceCulture);
            }
        }
        
        public static string DepositoEdit_RemoveDireccion {
            get {
                return ResourceManager.GetString("DepositoEdit_RemoveDireccion", resourceCulture);
            }
        }
        
        public static string DepositoEdit_SelectUbicacionTitle {
            get {
                return ResourceManager.GetString("DepositoEdit_SelectUbicacionTitle", resourceCulture);
            }
        }
        
        public static string DepositoEdit_TipDireccion {
            get {
                return ResourceManager.GetString("DepositoEdit_TipDireccion", resourceCulture);
            }
        }
        
        public static string DepositoEdit_Title {
            get {
                return ResourceManager.GetString("DepositoEdit_Title", resourceCulture);
            }
        }
        
        public static string DepositoEdit_Ubicaciones {
            get {
                return ResourceManager.GetString("DepositoEdit_Ubicaciones", resourceCulture);
            }
        }
        
        public static string DepositoPopup_Title {
            get {
                return ResourceManager.GetString("DepositoPopup_Title", resourceCulture);
            }
        }
        
        public static string DepositoPopup_YaExisteCodigo {
            get {
                return ResourceManager.GetString("DepositoPopup_YaExisteCodigo", resourceCulture);
            }
        }
        
        public static string DepositoPopup_YaExisteNombre {
            get {
                return ResourceManager.GetString("DepositoPopup_YaExisteNombre", resourceCulture);
            }
        }
        
        public static string DepositoUbicacionPopup_Title {
            get {
                return ResourceManager.GetString("DepositoUbicacionPopup_Title", resourceCulture);
            }
        }
        
        public static string DepostioEdit_Title {
            get {
                return ResourceManager.GetString("DepostioEdit_Title", resourceCulture);
            }
        }
        
        public static string DireccionPopup_Title {
            get {
                return ResourceManager.GetString("DireccionPopup_Title", resourceCulture);
            }
        }
        
        public static string Disponible_Col_Disponible {
            get {
                return ResourceManager.GetString("Disponible_Col_Disponible", resourceCulture);
            }
        }
        
        public static string Disponible_Col_DisponiblePrevio {
            get {
                return ResourceManager.GetString("Disponible_Col_DisponiblePrevio", resourceCulture);
            }
        }
        
        public static string Disponible_Col_Entradas {
            get {
                return ResourceManager.GetString("Disponible_Col_Entradas", resourceCulture);
            }
        }
        
        public static string Disponible_Col_EntradasPrevio {
            get {
                return ResourceManager.GetString("Disponible_Col_EntradasPrevio", resourceCulture);
            }
        }
        
        public static string Disponible_Col_Salidas {
            get {
                return ResourceManager.GetString("Disponible_Col_Salidas", resourceCulture);
            }
        }
        
        public static string Disponible_Col_SalidasPrevio {
            get {
                return ResourceManager.GetString("Disponible_Col_SalidasPrevio", resourceCulture);
            }
        }
        
        public static string Disponible_Title {
            get {
                return ResourceManager.GetString("Disponible_Title", resourceCulture);
            }
        }
        
        public static string EdicionPrecios_GridTitle {
            get {
                return ResourceManager.GetString("EdicionPrecios_GridTitle", resourceCulture);
            }
        }
        
        public static string EdicionPrecios_ListaPorcentajeSelected {
            get {
                return ResourceManager.GetString("EdicionPrecios_ListaPorcentajeSelected", resourceCulture);
            }
        }
        
        public static string EdicionPrecios_PrecioHeredadoTip {
            get {
                return ResourceManager.GetString("EdicionPrecios_PrecioHeredadoTip", resourceCulture);
            }
        }
        
        public static string EdicionPrecios_ShowWithPrecio {
            get {
                return ResourceManager.GetString("EdicionPrecios_ShowWithPrecio", resourceCulture);
            }
        }
        
        public static string EdicionPrecios_Title {
            get {
                return ResourceManager.GetString("EdicionPrecios_Title", resourceCulture);
            }
        }
        
        public static string EditGadgetWindow_Title {
            get {
                return ResourceManager.GetString("EditGadgetWindow_Title", resourceCulture);
            }
        }
        
        public static string EditingCommand_AlignCenter {
            get {
                return ResourceManager.GetString("EditingCommand_AlignCenter", resourceCulture);
            }
        }
        
        public static string EditingCommand_AlignJustify {
            get {
                return ResourceManager.GetString("EditingCommand_AlignJustify", resourceCulture);
            }
        }
        
        public static string EditingCommand_AlignLeft {
            get {
                return ResourceManager.GetString("EditingCommand_AlignLeft", resourceCulture);
            }
        }
        
        public static string EditingCommand_AlignRight {
            get {
                return ResourceManager.GetString("EditingCommand_AlignRight", resourceCulture);
            }
        }
        
        public static string EditingCommand_Bold {
            get {
                return ResourceManager.GetString("EditingCommand_Bold", resourceCulture);
            }
        }
        
        public static string EditingCommand_Bullets {
            get {
                return ResourceManager.GetString("EditingCommand_Bullets", resourceCulture);
            }
        }
        
        public static string EditingCommand_DecreaseFontSize {
            get {
                return ResourceManager.GetString("EditingCommand_DecreaseFontSize", resourceCulture);
            }
        }
        
        public static string EditingCommand_DecreaseIndentation {
            get {
                return ResourceManager.GetString("EditingCommand_DecreaseIndentation", resourceCulture);
            }
        }
        
        public static string EditingCommand_FontColor {
            get {
                return ResourceManager.GetString("EditingCommand_FontColor", resourceCulture);
            }
        }
        
        public static string EditingCommand_IncreaseFontSize {
            get {
                return ResourceManager.GetString("EditingCommand_IncreaseFontSize", resourceCulture);
            }
        }
        
        public static string EditingCommand_IncreaseIndentation {
            get {
                return ResourceManager.GetString("EditingCommand_IncreaseIndentation", resourceCulture);
            }
        }
        
        public static string EditingCommand_Italic {
            get {
                return ResourceManager.GetString("EditingCommand_Italic", resourceCulture);
            }
        }
        
        public static string EditingCommand_Numbering {
            get {
                return ResourceManager.GetString("EditingCommand_Numbering", resourceCulture);
            }
        }
        
        public static string EditingCommand_Underline {
            get {
                return ResourceManager.GetString("EditingCommand_Underline", resourceCulture);
            }
        }
        
        public static string EmpleadoDebeSerVendedorMayorista {
            get {
                return ResourceManager.GetString("EmpleadoDebeSerVendedorMayorista", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Areas {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Areas", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_AsignarPermisosEmpleado {
            get {
                return ResourceManager.GetString("EmpleadoEdit_AsignarPermisosEmpleado", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_AsignarUsuario {
            get {
                return ResourceManager.GetString("EmpleadoEdit_AsignarUsuario", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_CodigoBarras_Menos4Digitos {
            get {
                return ResourceManager.GetString("EmpleadoEdit_CodigoBarras_Menos4Digitos", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Contacto {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Contacto", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Datos {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Datos", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_DatosUsuario {
            get {
                return ResourceManager.GetString("EmpleadoEdit_DatosUsuario", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_DocumentosPermitidos {
            get {
                return ResourceManager.GetString("EmpleadoEdit_DocumentosPermitidos", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_EsVendedorMayorista {
            get {
                return ResourceManager.GetString("EmpleadoEdit_EsVendedorMayorista", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Foto {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Foto", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_ImportData {
            get {
                return ResourceManager.GetString("EmpleadoEdit_ImportData", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_InfoFacturacion {
            get {
                return ResourceManager.GetString("EmpleadoEdit_InfoFacturacion", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Limites {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Limites", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_NoAsignarPermisos {
            get {
                return ResourceManager.GetString("EmpleadoEdit_NoAsignarPermisos", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_PasswordVerify {
            get {
                return ResourceManager.GetString("EmpleadoEdit_PasswordVerify", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_PasswordVerifyError {
            get {
                return ResourceManager.GetString("EmpleadoEdit_PasswordVerifyError", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_RegistroHuella {
            get {
                return ResourceManager.GetString("EmpleadoEdit_RegistroHuella", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoDocUsuario_EmptyMoneda {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoDocUsuario_EmptyMoneda", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoDocUsuario_EmptyTipoDoc {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoDocUsuario_EmptyTipoDoc", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoDocUsuarioAlreadyAdded {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoDocUsuarioAlreadyAdded", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoEmpleado {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoEmpleado", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Title {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Title", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Usuario {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Usuario", resourceCulture);
            }
        }
        
        public static string EmpleadoFijoPopup_Title {
            get {
                return ResourceManager.GetString("EmpleadoFijoPopup_Title", resourceCulture);
            }
        }
        
        public static string EntitySelection_ValidationErrors {
            get {
                return ResourceManager.GetString("EntitySelection_ValidationErrors", resourceCulture);
            }
        }
        
        public static string EntitySelectionWindow_Title {
            get {
                return ResourceManager.GetString("EntitySelectionWindow_Title", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Autentifiacion_WrongUser {
            get {
                return ResourceManager.GetString("EntradaSalida_Autentifiacion_WrongUser", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Autentificacion_Reason {
            get {
                return ResourceManager.GetString("EntradaSalida_Autentificacion_Reason", resourceCulture);
            }
        }
        
        public static string EntradaSalida_BtnMarcarFaltaFranco {
            get {
                return ResourceManager.GetString("EntradaSalida_BtnMarcarFaltaFranco", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Comentarios {
            get {
                return ResourceManager.GetString("EntradaSalida_Comentarios", resourceCulture);
            }
        }
        
        public static string EntradaSalida_CompletarRegistrosTip {
            get {
                return ResourceManager.GetString("EntradaSalida_CompletarRegistrosTip", resourceCulture);
            }
        }
        
        public static string EntradaSalida_ConfirmEliminarRegistro {
            get {
                return ResourceManager.GetString("EntradaSalida_ConfirmEliminarRegistro", resourceCulture);
            }
        }
        
        public static string EntradaSalida_DoSave_HourNotFound {
            get {
                return ResourceManager.GetString("EntradaSalida_DoSave_HourNotFound", resourceCulture);
            }
        }
        
        public static string EntradaSalida_DoSave_LargoMaxComentario {
            get {
                return ResourceManager.GetString("EntradaSalida_DoSave_LargoMaxComentario", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Entrada {
            get {
                return ResourceManager.GetString("EntradaSalida_Entrada", resourceCulture);
            }
        }
        
        public static string EntradaSalida_FechaEntradaPosteriorHoy {
            get {
                return ResourceManager.GetString("EntradaSalida_FechaEntradaPosteriorHoy", resourceCulture);
            }
        }
        
        public static string EntradaSalida_FechaEntradaSalidaDifDia {
            get {
                return ResourceManager.GetString("EntradaSalida_FechaEntradaSalidaDifDia", resourceCulture);
            }
        }
        
        public static string EntradaSalida_FechaSalidaAnteriorEntrada {
            get {
                return ResourceManager.GetString("EntradaSalida_FechaSalidaAnteriorEntrada", resourceCulture);
            }
        }
        
        public static string EntradaSalida_FinFranco {
            get {
                return ResourceManager.GetString("EntradaSalida_FinFranco", resourceCulture);
            }
        }
        
        public static string EntradaSalida_HoraEntrada {
            get {
                return ResourceManager.GetString("EntradaSalida_HoraEntrada", resourceCulture);
            }
        }
        
        public static string EntradaSalida_HoraSalida {
            get {
                return ResourceManager.GetString("EntradaSalida_HoraSalida", resourceCulture);
            }
        }
        
        public static string EntradaSalida_HorasTrabajadas {
            get {
                return ResourceManager.GetString("EntradaSalida_HorasTrabajadas", resourceCulture);
            }
        }
        
        public static string EntradaSalida_InicioFranco {
            get {
                return ResourceManager.GetString("EntradaSalida_InicioFranco", resourceCulture);
            }
        }
        
        public static string EntradaSalida_MostrarRegistrosFaltantes {
            get {
                return ResourceManager.GetString("EntradaSalida_MostrarRegistrosFaltantes", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Popup_FieldComentarios {
            get {
                return ResourceManager.GetString("EntradaSalida_Popup_FieldComentarios", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Popup_FieldHoraSalida {
            get {
                return ResourceManager.GetString("EntradaSalida_Popup_FieldHoraSalida", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Popup_Title {
            get {
                return ResourceManager.GetString("EntradaSalida_Popup_Title", resourceCulture);
            }
        }
        
        public static string EntradaSalida_PrimerDescanso {
            get {
                return ResourceManager.GetString("EntradaSalida_PrimerDescanso", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Puesto {
            get {
                return ResourceManager.GetString("EntradaSalida_Puesto", resourceCulture);
            }
        }
        
        public static string EntradaSalida_PuestoExcepcional {
            get {
                return ResourceManager.GetString("EntradaSalida_PuestoExcepcional", resourceCulture);
            }
        }
        
        public static string EntradaSalida_PuestoFijo {
            get {
                return ResourceManager.GetString("EntradaSalida_PuestoFijo", resourceCulture);
            }
        }
        
        public static string EntradaSalida_PuestoMarcado {
            get {
                return ResourceManager.GetString("EntradaSalida_PuestoMarcado", resourceCulture);
            }
        }
        
        public static string EntradaSalida_PuestoNoSeleccionado {
            get {
                return ResourceManager.GetString("EntradaSalida_PuestoNoSeleccionado", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Salida {
            get {
                return ResourceManager.GetString("EntradaSalida_Salida", resourceCulture);
            }
        }
        
        public static string EntradaSalida_TiempoDescanso {
            get {
                return ResourceManager.GetString("EntradaSalida_TiempoDescanso", resourceCulture);
            }
        }
        
        public static string EntradaSalida_TiempoTrabajado {
            get {
                return ResourceManager.GetString("EntradaSalida_TiempoTrabajado", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Title {
            get {
                return ResourceManager.GetString("EntradaSalida_Title", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Tooltip_AgregarExcepcion {
            get {
                return ResourceManager.GetString("EntradaSalida_Tooltip_AgregarExcepcion", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Tooltip_EliminarUltimoRegistro {
            get {
                return ResourceManager.GetString("EntradaSalida_Tooltip_EliminarUltimoRegistro", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Type_Entrada {
            get {
                return ResourceManager.GetString("EntradaSalida_Type_Entrada", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Type_FaltaFranco {
            get {
                return ResourceManager.GetString("EntradaSalida_Type_FaltaFranco", resourceCulture);
            }
        }
        
        public static string EntradaSalida_Type_Salida {
            get {
                return ResourceManager.GetString("EntradaSalida_Type_Salida", resourceCulture);
            }
        }
        
        public static string EntradaSalida_UltimaEntrada {
            get {
                return ResourceManager.GetString("EntradaSalida_UltimaEntrada", resourceCulture);
            }
        }
        
        public static string EntradaSalida_UltimaSalida {
            get {
                return ResourceManager.GetString("EntradaSalida_UltimaSalida", resourceCulture);
            }
        }
        
        public static string EntradaSalida_UltimosRegistros {
            get {
                return ResourceManager.GetString("EntradaSalida_UltimosRegistros", resourceCulture);
            }
        }
        
        public static string EstantePopup_Title {
            get {
                return ResourceManager.GetString("EstantePopup_Title", resourceCulture);
            }
        }
        
        public static string EstanteriaPopup_Title {
            get {
                return ResourceManager.GetString("EstanteriaPopup_Title", resourceCulture);
            }
        }
        
        public static string ExcepcionesEmpleados_New_VigenciaInvalida {
            get {
                return ResourceManager.GetString("ExcepcionesEmpleados_New_VigenciaInvalida", resourceCulture);
            }
        }
        
        public static string Facturacion_AgregarSKU {
            get {
                return ResourceManager.GetString("Facturacion_AgregarSKU", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_AddMedioPago {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_AddMedioPago", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_BancoNotSelected {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_BancoNotSelected", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_CancelTarjetaCredito {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_CancelTarjetaCredito", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_Cheque_EmptySerieNumero {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_Cheque_EmptySerieNumero", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_Cheque_EmptyVencimiento {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_Cheque_EmptyVencimiento", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_ClienteNotEnoughtPuntos {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_ClienteNotEnoughtPuntos", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_DetalleCheque {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_DetalleCheque", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_DetalleTarjetaCredito {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_DetalleTarjetaCredito", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_DetalleTarjetaFidz {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_DetalleTarjetaFidz", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_MensajeTarjetaFidz {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_MensajeTarjetaFidz", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_MontoML {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_MontoML", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_SetTotalImpago {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_SetTotalImpago", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TarjetaFidzAlreadyAdded {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TarjetaFidzAlreadyAdded", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TarjetaFidzNotFound {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TarjetaFidzNotFound", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TarjetaFidzNotSelected {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TarjetaFidzNotSelected", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TotalImpago {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TotalImpago", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TotalPagar {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TotalPagar", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobrar_ErrorLecturaTarjeta {
            get {
                return ResourceManager.GetString("Facturacion_Cobrar_ErrorLecturaTarjeta", resourceCulture);
            }
        }
        
        public static string Facturacion_SelectFactura {
            get {
                return ResourceManager.GetString("Facturacion_SelectFactura", resourceCulture);
            }
        }
        
        public static string Facturacion_SimulacionFacturaCreated {
            get {
                return ResourceManager.GetString("Facturacion_SimulacionFacturaCreated", resourceCulture);
            }
        }
        
        public static string Facturacion_Total {
            get {
                return ResourceManager.GetString("Facturacion_Total", resourceCulture);
            }
        }
        
        public static string FacturacionCobranza_AutorizacionExtrenaTC {
            get {
                return ResourceManager.GetString("FacturacionCobranza_AutorizacionExtrenaTC", resourceCulture);
            }
        }
        
        public static string FacturacionCobranza_Ultimos4DigitosTC {
            get {
                return ResourceManager.GetString("FacturacionCobranza_Ultimos4DigitosTC", resourceCulture);
            }
        }
        
        public static string FacturacionCobranza_Ultimos4DigitosTC1 {
            get {
                return ResourceManager.GetString("FacturacionCobranza_Ultimos4DigitosTC1", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_PagoTCManualPopupTitle {
            get {
                return ResourceManager.GetString("FacturacionCobrar_PagoTCManualPopupTitle", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_TCManual {
            get {
                return ResourceManager.GetString("FacturacionCobrar_TCManual", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_TCManual_VoucherManual {
            get {
                return ResourceManager.GetString("FacturacionCobrar_TCManual_VoucherManual", resourceCulture);
            }
        }
        
        public static string FacturaCompraEdit_ModificarCobranza_Title {
            get {
                return ResourceManager.GetString("FacturaCompraEdit_ModificarCobranza_Title", resourceCulture);
            }
        }
        
        public static string FacturaSelection_ChangeTipoAutorizacion_Title {
            get {
                return ResourceManager.GetString("FacturaSelection_ChangeTipoAutorizacion_Title", resourceCulture);
            }
        }
        
        public static string FacturaSelection_ChangeTipoAutorizacion_VoucherManual {
            get {
                return ResourceManager.GetString("FacturaSelection_ChangeTipoAutorizacion_VoucherManual", resourceCulture);
            }
        }
        
        public static string FacturaSelection_LlamadaInterfazShopping_OK {
            get {
                return ResourceManager.GetString("FacturaSelection_LlamadaInterfazShopping_OK", resourceCulture);
            }
        }
        
        public static string FacturaSelection_ModificarFechaVto {
            get {
                return ResourceManager.GetString("FacturaSelection_ModificarFechaVto", resourceCulture);
            }
        }
        
        public static string FacturaSelection_ModificarVtoSoloCredito {
            get {
                return ResourceManager.GetString("FacturaSelection_ModificarVtoSoloCredito", resourceCulture);
            }
        }
        
        public static string FallaEdit_Title {
            get {
                return ResourceManager.GetString("FallaEdit_Title", resourceCulture);
            }
        }
        
        public static string FechaDesde {
            get {
                return ResourceManager.GetString("FechaDesde", resourceCulture);
            }
        }
        
        public static string FechaHasta {
            get {
                return ResourceManager.GetString("FechaHasta", resourceCulture);
            }
        }
        
        public static string FichaProdcuto_ConfigProductoSKU {
            get {
                return ResourceManager.GetString("FichaProdcuto_ConfigProductoSKU", resourceCulture);
            }
        }
        
        public static string FichaProdcuto_ProductoBasico {
            get {
                return ResourceManager.GetString("FichaProdcuto_ProductoBasico", resourceCulture);
            }
        }
        
        public static string FichaProducto_AddImagen {
            get {
                return ResourceManager.GetString("FichaProducto_AddImagen", resourceCulture);
            }
        }
        
        public static string FichaProducto_AddValorCategoria {
            get {
                return ResourceManager.GetString("FichaProducto_AddValorCategoria", resourceCulture);
            }
        }
        
        public static string FichaProducto_CategoriasPadres {
            get {
                return ResourceManager.GetString("FichaProducto_CategoriasPadres", resourceCulture);
            }
        }
        
        public static string FichaProducto_CategoriasProducto {
            get {
                return ResourceManager.GetString("FichaProducto_CategoriasProducto", resourceCulture);
            }
        }
        
        public static string FichaProducto_CategoriasSKU {
            get {
                return ResourceManager.GetString("FichaProducto_CategoriasSKU", resourceCulture);
            }
        }
        
        public static string FichaProducto_ConfigStock {
            get {
                return ResourceManager.GetString("FichaProducto_ConfigStock", resourceCulture);
            }
        }
        
        public static string FichaProducto_ConfiguracionArticulos {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionArticulos", resourceCulture);
            }
        }
        
        public static string FichaProducto_ConfiguracionEmpresa {
            get {
                return ResourceManager.GetString("FichaProducto_ConfiguracionEmpresa", resourceCulture);
            }
        }
    }
}
