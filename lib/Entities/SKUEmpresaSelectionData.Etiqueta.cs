namespace IPoint.Entities
{
    public partial class SKUEmpresaSelectionData
    {
        // What a label prints besides the SKU's data: an outlet price with its currency code, and a text.
        public decimal PrecioOutlet { get; set; }
        public string Moneda { get; set; }
        public string Descripcion { get; set; }
    }
}
