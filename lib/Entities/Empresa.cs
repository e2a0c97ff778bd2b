namespace IPoint.Entities
{
    public partial class Empresa
    {
        /// <summary>The company's VAT (its tax).</summary>
        public Impuesto ImpuestoIVA => Impuesto;
    }
}
