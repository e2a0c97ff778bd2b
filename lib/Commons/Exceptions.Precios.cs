namespace IPoint.Commons.Exceptions
{
    /// <summary>No price list in force prices the article.</summary>
    public class PrecioNotFoundException : BusinessException
    {
        public PrecioNotFoundException(string message) : base(message) { }
    }

    /// <summary>A currency has no exchange rate to convert a price.</summary>
    public class CotizacionMonedaNotFoundException : BusinessException
    {
        public CotizacionMonedaNotFoundException(string message) : base(message) { }
    }
}
