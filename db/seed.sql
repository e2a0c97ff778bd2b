-- seed: what a first start needs: one commercial group, company (with its local currency and
-- country), branch and user. User Admin, password Test: Login stores MD5 (lowercase hex) of the
-- upper-cased password.
insert into "GrupoComercial" ("Nombre") values ('Grupo BeldeVik');
insert into "Moneda" ("Codigo", "Nombre", "Simbolo") values ('UYU', 'Peso uruguayo', '$');
insert into "Pais" ("Nombre") values ('Uruguay');
insert into "Empresa" ("Nombre", "RazonSocial", "IDGrupoComercial", "IDMoneda", "IDPais") values ('BeldeVik', 'BeldeVik S.A.', 1, 1, 1);
insert into "Direccion" default values;
insert into "Sucursal" ("Codigo", "Nombre", "IDEmpresa", "IDDireccion") values ('01', 'Casa Central', 1, 1);
insert into "Usuario" ("NombreUsuario", "Clave") values ('Admin', '033bd94b1168d7e4f0d644c3c95e35bf');
-- parameters the main window reads at start (TipoParametro: 0 logical, 2 integer, 4 list, 5 text)
insert into "Parametro" ("Codigo", "Nombre", "Categoria", "TipoParametro") values
  ('CHECK_UPDATE_INTERVAL', 'Intervalo de búsqueda de actualizaciones', 'Sistema', 2), ('WS_USUARIO', 'Usuario de servicios web', 'Sistema', 5),
  ('DIR_DLLS_EXTENSION', 'Directorio de extensiones', 'Sistema', 5), ('URL_DLLS_EXTENSION', 'URL de extensiones', 'Sistema', 5),
  ('COMPANY_SUPPORT_MAIL', 'Correo de soporte', 'Correo', 5), ('SHOW_PRODUCT_IMAGES_DEFAULT', 'Mostrar imágenes de productos', 'Productos', 0),
  ('BUSQUEDA_PROD_INCL_CATEGORIAS', 'Búsqueda incluye categorías', 'Productos', 0), ('BUSQUEDA_PROD_INCL_PRECIOS', 'Búsqueda incluye precios', 'Productos', 0),
  ('BUSQUEDA_PROD_INCL_STOCK', 'Búsqueda incluye stock', 'Productos', 0), ('ENABLE_BETA_FUNCTIONS', 'Funciones beta', 'Sistema', 0),
  ('PROMOCIONES_ENABLED', 'Módulo de promociones', 'Otros', 0), ('SELECCION_TIPO_CLIENTE_POR_DEFECTO', 'Tipo de cliente por defecto', 'Clientes', 4),
  ('MAIL_CONFIG_ADDRESS', 'Dirección de correo', 'Correo', 5), ('MAIL_CONFIG_FROM_DISPLAY_NAME', 'Nombre del remitente', 'Correo', 5),
  ('MAIL_CONFIG_SMTP_SERVER', 'Servidor SMTP', 'Correo', 5), ('MAIL_CONFIG_SMTP_PORT', 'Puerto SMTP', 'Correo', 2),
  ('MAIL_CONFIG_SSL', 'SMTP con SSL', 'Correo', 0), ('MAIL_CONFIG_PASSWORD', 'Clave de correo', 'Correo', 5);
insert into "ParametroValor" ("IDParametro", "Codigo", "Valor")
  select "IDParametro", v.c, v.n from "Parametro", (values ('EMPLEADO', 'Empleado'), ('CLIENTE_MAYORISTA', 'Mayorista'), ('CLIENTE_RETAIL', 'Minorista')) v(c, n)
  where "Codigo" = 'SELECCION_TIPO_CLIENTE_POR_DEFECTO';
insert into "ParametroInst" ("IDParametro", "Entidad", "IDEntidadSistema", "Valor")
  select "IDParametro", 1, 1, 'CLIENTE_RETAIL' from "Parametro" where "Codigo" = 'SELECCION_TIPO_CLIENTE_POR_DEFECTO';
-- values of the commercial group for the parameters the main window reads without a null check
insert into "ParametroInst" ("IDParametro", "Entidad", "IDEntidadSistema", "Valor")
  select "IDParametro", 1, 1, case when "TipoParametro" = 0 then 'false' else '' end from "Parametro"
  where "Codigo" in ('DIR_DLLS_EXTENSION', 'URL_DLLS_EXTENSION', 'COMPANY_SUPPORT_MAIL', 'SHOW_PRODUCT_IMAGES_DEFAULT', 'BUSQUEDA_PROD_INCL_CATEGORIAS',
    'BUSQUEDA_PROD_INCL_PRECIOS', 'BUSQUEDA_PROD_INCL_STOCK', 'PROMOCIONES_ENABLED');
-- the built-in payment methods (TipoMPago: 1 voucher, 2 cash, 3 cheque, 4 credit card, 5 loyalty card)
insert into "TipoMedioPago" ("Codigo", "Nombre", "TipoMPago") values ('EFE', 'Efectivo', 2), ('CHE', 'Cheque', 3),
  ('TCR', 'Tarjeta de crédito', 4), ('TFI', 'Tarjeta de fidelización', 5), ('VAL', 'Vale', 1);
-- barcode layout: whether a separator may be typed between segments
insert into "Parametro" ("Codigo", "Nombre", "Categoria", "TipoParametro") values
  ('PERMITIR_SEPARADOR_DE_CODIGOS_BARRA', 'Permitir separador de códigos de barra', 'Productos', 0);
-- the system movement type of quality transfers (each row carries its own sign)
insert into "TipoMovimientoStock" ("Codigo", "Descripcion", "Signo", "InternoSistema") values ('PASAJE_CALIDAD', 'Pasaje de calidad', 1, true);
-- the quality transfer screen reads whether it prints a label by default
insert into "Parametro" ("Codigo", "Nombre", "Categoria", "TipoParametro") values
  ('IMPRIMIR_ETIQUETA_PASAJE_CALIDAD_DEFAULT', 'Imprimir etiqueta en el pasaje de calidad', 'Productos', 0);
insert into "ParametroInst" ("IDParametro", "Entidad", "IDEntidadSistema", "Valor")
  select "IDParametro", 1, 1, 'false' from "Parametro" where "Codigo" = 'IMPRIMIR_ETIQUETA_PASAJE_CALIDAD_DEFAULT';
-- the system movement type of supplier order receipts (the add-product wizard's initial stock)
insert into "TipoMovimientoStock" ("Codigo", "Descripcion", "Signo", "InternoSistema") values ('INGRESO_ORDEN', 'Ingreso de orden de compra', 1, true);
-- the season the add-product wizard gives the SKUs of sizes and colours it generates (ID 1)
insert into "Temporada" ("Codigo", "Nombre") values ('GEN', 'General');
-- parameters the stock screens read without a null check (manual movements: quantity decimals; entries/exits)
insert into "Parametro" ("Codigo", "Nombre", "Categoria", "TipoParametro") values
  ('CANTIDAD_DECIMALES_AL_FACTURAR', 'Cantidad de decimales al facturar', 'Facturación', 2),
  ('CARGAR_HORA_ACTUAL_ENTRADA_SALIDA', 'Cargar la hora actual en entradas y salidas', 'Empleados', 0),
  ('PEDIR_AUTORIZACION_CONTROL_HORARIO', 'Pedir autorización en el control horario', 'Empleados', 0);
insert into "ParametroInst" ("IDParametro", "Entidad", "IDEntidadSistema", "Valor")
  select "IDParametro", 1, 1, case when "TipoParametro" = 0 then 'false' else '' end from "Parametro"
  where "Codigo" in ('CANTIDAD_DECIMALES_AL_FACTURAR', 'CARGAR_HORA_ACTUAL_ENTRADA_SALIDA', 'PEDIR_AUTORIZACION_CONTROL_HORARIO');
-- the system movement type that gives back the stock of a rejected hold (no screen sets ResolucionHold)
insert into "TipoMovimientoStock" ("Codigo", "Descripcion", "Signo", "InternoSistema", "ResolucionHold") values ('RESOLUCION_HOLD', 'Resolución de hold', 1, true, true);
-- the company's VAT and one quality, product type and unit: what the product screens take by default on a new database
insert into "Impuesto" ("Codigo", "Nombre", "Tasa") values ('IVA', 'IVA', 22);
update "Empresa" set "IDImpuesto" = (select "IDImpuesto" from "Impuesto" where "Codigo" = 'IVA') where "IDEmpresa" = 1;
insert into "Calidad" ("Codigo", "Nombre") values ('1', 'Primera');
insert into "TipoProducto" ("Codigo", "Nombre") values ('GEN', 'General');
insert into "Unidad" ("Codigo", "Nombre") values ('UN', 'Unidad');
-- values of the mail parameters the main window reads at start (an SMTP server on this machine), and the invoice search's branch and card-authorization parameters
insert into "Parametro" ("Codigo", "Nombre", "Categoria", "TipoParametro") values
  ('FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA', 'Elegir sucursal de la factura suspendida', 'Facturación', 0),
  ('FACTURACION_POS_FACTURA_SUSPENDIDA', 'Elegir POS de la factura suspendida', 'Facturación', 0),
  ('NOMBRE_SISTEMA_AUTORIZACION_TC_EXTERNA', 'Nombre del sistema de autorización externa de tarjetas', 'Facturación', 5);
insert into "ParametroInst" ("IDParametro", "Entidad", "IDEntidadSistema", "Valor")
  select "IDParametro", 1, 1, case "Codigo" when 'MAIL_CONFIG_ADDRESS' then 'admin@localhost' when 'MAIL_CONFIG_SMTP_SERVER' then 'localhost'
    when 'MAIL_CONFIG_SMTP_PORT' then '25' else case when "TipoParametro" = 0 then 'false' else '' end end from "Parametro"
  where "Codigo" like 'MAIL_CONFIG_%' or "Codigo" in ('FACTURACION_SUCURSAL_FACTURA_SUSPENDIDA', 'FACTURACION_POS_FACTURA_SUSPENDIDA', 'NOMBRE_SISTEMA_AUTORIZACION_TC_EXTERNA');
-- Admin's employee (the role screens read Usuario.Empleado), one area and role, and the functions the code checks permissions by
insert into "Empleado" ("Nombre", "IDEmpresa", "IDUser") values ('Administrador', 1, 1);
update "Usuario" set "IDEmpleado" = 1 where "IDUsuario" = 1;
insert into "Area" ("Nombre") values ('Administración');
insert into "Rol" ("Nombre") values ('Administrador');
insert into "FuncionAgrupador" ("Descripcion") values ('General');
insert into "Funcion" ("Nombre", "Descripcion", "IDFuncionAgrupador") values
  ('CAMBIAR_LISTA_PRECIO_BASE', 'Cambiar la lista de precios base', 1), ('GENERACION_MASIVA_CUPONES_PROMO', 'Generación masiva de cupones', 1),
  ('GENERACION_MASIVA_VALES', 'Generación masiva de vales', 1), ('PAGAR_VALE_POR_CI', 'Pagar vales por documento', 1),
  ('MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE', 'Modificar los puntos de fidelización', 1),
  ('MODIFICAR_VENDEDOR_FACT_FINALIZADAS', 'Modificar el vendedor de facturas finalizadas', 1), ('VER_COSTOS', 'Ver costos', 1);
-- the daily plan's pivot rows: one product category
insert into "CategoriaProducto" ("Codigo", "Nombre") values ('PLAN', 'Plan diario');
insert into "PlanVentaDiariaConfig" ("Orden", "IDCategoria_Producto") values (1, (select "IDCategoriaProducto" from "CategoriaProducto" where "Codigo" = 'PLAN'));
