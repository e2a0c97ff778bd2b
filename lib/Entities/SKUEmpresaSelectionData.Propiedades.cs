namespace IPoint.Entities
{
    public partial class SKUEmpresaSelectionData
    {
        /// <summary>The size's code, as the SKU property grid shows it.</summary>
        public string TalleCodeAux => Talle?.Codigo;
    }
}
