namespace IPoint.Entities
{
    /// <summary>Whether a loan to a customer is being given or returned.</summary>
    public enum ModoPrestamo { Prestamo = 0, Devolucion = 1 }
}
