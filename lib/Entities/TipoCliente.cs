namespace IPoint.Commons.UI.Controls
{
    /// <summary>The kinds of customer a customer filter offers.</summary>
    public enum TipoCliente { Todos, Registrados, Empleado, Mayorista, Retail, Entidad, EntidadSucursal, EntidadSucursalPersona, AMBOS, CONTADO, FIDELIZADO }
}
