namespace IPoint.Entities
{
    public partial class PropiedadProducto
    {
        /// <summary>Set instead of IDProductoEmpresa when the property belongs to one SKU of the company.</summary>
        public long? IDSKUEmpresa { get => Fk(); set => Fk(value); }
        /// <summary>What the screens show when asking which of repeated entries to remove.</summary>
        public string Info => Nombre + " = " + Valor + " (" + ID + ")";
    }

    /// <summary>A property name offered by the property screens; IsNew when added there and not yet stored.</summary>
    public partial class PropiedadProductoLOV
    {
        public string Nombre { get; set; }
        public bool IsNew { get; set; }
        public override string ToString() => Nombre;
    }

    /// <summary>A value to set on a company product; also a line of a property import file.</summary>
    public partial class PropiedadProductoEdit : EntitySelectionData
    {
        public long ID_ProductoEmpresa { get; set; }
        public string CodigoProducto { get; set; }
        public string Nombre_Propiedad { get; set; }
        public string Valor_Propiedad { get; set; }
    }

    /// <summary>A value to set on a company SKU.</summary>
    public partial class PropiedadSKUEdit : EntitySelectionData
    {
        public PropiedadSKUEdit() { }
        public PropiedadSKUEdit(PropiedadProductoEdit linea)
        {
            CodigoBarras = linea.CodigoProducto;
            Nombre_Propiedad = linea.Nombre_Propiedad;
            Valor_Propiedad = linea.Valor_Propiedad;
        }
        public long ID_SKUEmpresa { get; set; }
        public string CodigoBarras { get; set; }
        public string Nombre_Propiedad { get; set; }
        public string Valor_Propiedad { get; set; }
    }
}
