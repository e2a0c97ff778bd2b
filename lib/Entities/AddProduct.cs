using System.Linq;

namespace IPoint.Entities
{
    // Members the add-product wizard sets or reads.
    public partial class Producto
    {
        string _descripcionCompleta, _codigoOrigen;
        bool _contabilizaStockDefecto = true;
        public string DescripcionCompleta { get => _descripcionCompleta; set => Set(ref _descripcionCompleta, value); }
        /// <summary>The supplier's code of the product.</summary>
        public string CodigoOrigen { get => _codigoOrigen; set => Set(ref _codigoOrigen, value); }
        /// <summary>Whether the product's new SKUs move stock in the companies.</summary>
        public bool ContabilizaStockDefecto { get => _contabilizaStockDefecto; set => Set(ref _contabilizaStockDefecto, value); }
    }

    public partial class SKU
    {
        /// <summary>The SKU's own category value (its colour), or null.</summary>
        public ValorCategoria Variante => Valores.FirstOrDefault();
        /// <summary>Not stored: whether the SKU's company records move stock; null takes the product's default.</summary>
        public bool? ContabilizaStock { get; set; }
    }

    public partial class ProductoEmpresa
    {
        public long? IDProveedor { get => Fk(); set => Fk(value); }
    }

    public partial class Costo
    {
        public long? IDMoneda { get => Fk(); set => Fk(value); }
    }

    public partial class Proveedor
    {
        public string NumRegImpositivo => DatosEmpresa?.NumeroRegistroImpositivo;
    }
}
