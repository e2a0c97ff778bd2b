using IPoint.Commons.Utils;

// The editor's XAML names the list enums in IPoint.Commons.Utils of Commons, which forwards them here.
namespace IPoint.Commons.Utils
{
    public enum TipoListaPrecios { VENTA = 0, COSTO = 1 }
    /// <summary>How a list's prices are kept: as values, as a surcharge on its base list, or as percentages.</summary>
    public enum TipoPreciosLista { PorcentajeCosto = 0, CostoRecargo = 1, Porcentajes = 2 }
}

namespace IPoint.Entities
{
    public partial class ListaPrecio
    {
        public long IDListaPrecio { get => ID; set => ID = value; }
        public string Descripcion { get; set; }
        public bool Activa { get; set; } = true;
        public TipoListaPrecios TipoListaPrecios { get; set; }
        public TipoPreciosLista TipoPreciosLista { get; set; }
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        /// <summary>The list whose prices this one inherits for the SKUs it does not price itself.</summary>
        public ListaPrecioBase ListaBase { get => Ref<ListaPrecioBase>(); set => Ref(value); }
    }

    public partial class ListaPrecioBase : EntityBase
    {
        public ListaPrecio ListaPrecio { get => Ref<ListaPrecio>(); set => Ref(value); }
    }

    /// <summary>The price of a SKU in a price list.</summary>
    public partial class PrecioSKU : EntityBase
    {
        public decimal Precio { get; set; }
        public double Porcentaje { get; set; }
        public long IDListaPrecio { get => Fk() ?? 0; set => Fk(value); }
        public long? IDSKUEmpresa { get => Fk(); set => Fk(value); }
    }
}
