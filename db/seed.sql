-- seed: what a first start needs: one commercial group, company (with its local currency and
-- country), branch and user. User Admin, password Test: Login stores MD5 (lowercase hex) of the
-- upper-cased password.
insert into "GrupoComercial" ("Nombre") values ('Grupo BeldeVik');
insert into "Moneda" ("Codigo", "Nombre", "Simbolo") values ('UYU', 'Peso uruguayo', '$');
insert into "Pais" ("Nombre") values ('Uruguay');
insert into "Empresa" ("Nombre", "RazonSocial", "IDGrupoComercial", "IDMoneda", "IDPais") values ('BeldeVik', 'BeldeVik S.A.', 1, 1, 1);
insert into "Sucursal" ("Codigo", "Nombre", "IDEmpresa") values ('01', 'Casa Central', 1);
insert into "Usuario" ("NombreUsuario", "Clave") values ('Admin', '033bd94b1168d7e4f0d644c3c95e35bf');
