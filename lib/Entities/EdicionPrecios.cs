using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public partial class EstructuraUnidadGestion
    {
        bool _defineSKU;
        public long? IDCategoria { get => Fk(); set => Fk(value); }
        /// <summary>The category's value tells the product's SKUs apart.</summary>
        public bool DefineSKU { get => _defineSKU; set => Set(ref _defineSKU, value); }
    }

    public partial class UnidadGestion
    {
        /// <summary>The unit's structures and those of its parent units (as far as loaded), one per category, the nearest kept.</summary>
        public List<EstructuraUnidadGestion> EstructurasUnidadesGestionHeredadas
        {
            get
            {
                var res = EstructurasUnidadesGestion.ToList();
                if (UnidadGestionPadre != null)
                    res.AddRange(UnidadGestionPadre.EstructurasUnidadesGestionHeredadas.Where(p => !res.Any(x => x.IDCategoria == p.IDCategoria)));
                return res;
            }
        }
    }

    public partial class TuplaCategoriaValor
    {
        public long? IDValor { get; set; }
    }

    public partial class SKUEmpresaSelectionData
    {
        /// <summary>The product's VAT rate (percent).</summary>
        public double ImpuestoTasa { get; set; }
        public List<TuplaCategoriaValor> ValoresCategoria { get; set; } = new List<TuplaCategoriaValor>();

        /// <summary>The SKU's value of the category; one without value when it has none.</summary>
        public TuplaCategoriaValor GetValorCategoria(long idCategoria)
            => ValoresCategoria.FirstOrDefault(x => x.IDCategoria == idCategoria) ?? new TuplaCategoriaValor { IDCategoria = idCategoria };
    }
}
