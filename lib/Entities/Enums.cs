/*
 * Shared enums for sign, payment kind, image category, permission level, and SQL query views and
 * parameters. Most have explicit numbers that fix each member's value.
 */
namespace IPoint.Entities
{
    /// <summary>
    /// The uppercase names are aliases of the same -1 and 1, so casting to int gives -1 or 1 either
    /// way.
    /// </summary>
    public enum Signo { Negativo = -1, Positivo = 1, NEGATIVO = Negativo, POSITIVO = Positivo }
    public enum TipoMPago { Comun = 0, Vale = 1, Efectivo = 2, Cheque = 3, TarjetaCredito = 4, TarjetaFidelizacion = 5 }
    public enum CategoriaImagen { Empresas = 1, Banco = 2, General = 3, Menu = 4, CONFIGURACION = 5, MenuLayoutItem = 6, Empleado = 7, Pictures = 8, SUCURSAL = 9, ContextMenu = 10, Productos = 11, ProductosPrincipales = 12 }
    /// <summary>The levels a security permission applies to.</summary>
    public enum Entidad { GrupoComercial = 1, Empresa = 2, Sucursal = 3, POS = 4, Deposito = 5 }
    public enum TipoViewConsultaSQL { EDITABLE = 0, READONLY = 1 }
    public enum TipoParametroConsultaSQL
    {
        TEXTO = 0, String = 1, TextArea = 2, Int = 3, Long = 4, Decimal = 5, Bool = 6, Fecha = 7, FechaHora = 8,
        Entidad = 9, ID_POPUP = 10, Lista = 11, VALOR_LIST = 12, QUERY_LIST = 13
    }
    /// <summary>
    /// No explicit values: the members are 0 to 6 in order, so reordering them changes their
    /// numbers.
    /// </summary>
    public enum EntidadParametroConsultaSQL { SUCURSAL, DEPOSITO, USUARIO, CLIENTE, PRODUCTO, TEMPORADA, LISTA_PRECIO }
}
