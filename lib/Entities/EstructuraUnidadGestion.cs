using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    /// <summary>A category that the products of a management unit carry, with the values they may take.</summary>
    public partial class EstructuraUnidadGestion : EntityBase
    {
        bool _todosValores;
        int _ordenDespliegue;
        public long IDEstructuraUnidadGestion { get => ID; set => ID = value; }
        public UnidadGestion UnidadGestion { get => Ref<UnidadGestion>(); set => Ref(value); }
        public CategoriaProducto Categoria { get => Ref<CategoriaProducto>(); set => Ref(value); }
        public ValorCategoria ValorDefecto { get => Ref<ValorCategoria>(); set => Ref(value); }
        /// <summary>Every value of the category is allowed; otherwise only Valores.</summary>
        public bool TodosValores { get => _todosValores; set => Set(ref _todosValores, value); }
        public int OrdenDespliegue { get => _ordenDespliegue; set => Set(ref _ordenDespliegue, value); }
        public TrackableCollection<ValorCategoria> Valores { get; } = new TrackableCollection<ValorCategoria>();

        /// <summary>The values this unit allows itself: all the category's (not deleted) or the chosen ones.</summary>
        public List<ValorCategoria> ValoresReales
            => (TodosValores ? (IEnumerable<ValorCategoria>)Categoria?.Valores ?? new ValorCategoria[0] : Valores).Where(x => !x.Borrado).ToList();

        /// <summary>The values the parent units allow for the same category (as far as they are loaded).</summary>
        public List<ValorCategoria> ValoresHeredados
            => (UnidadGestion?.UnidadGestionPadre?.EstructurasUnidadesGestion ?? new TrackableCollection<EstructuraUnidadGestion>())
                .Where(e => e.Categoria != null && Equals(e.Categoria, Categoria)).SelectMany(e => e.ValoresRealesHeredados).Distinct().ToList();

        public List<ValorCategoria> ValoresRealesHeredados => ValoresReales.Union(ValoresHeredados).ToList();

        bool _requerido;
        /// <summary>A product of the unit must have a value of the category.</summary>
        public bool Requerido { get => _requerido; set => Set(ref _requerido, value); }
        /// <summary>The default value while the unit still allows it, else none.</summary>
        public ValorCategoria ValorDefectoReal => ValorDefecto != null && ValoresRealesHeredados.Contains(ValorDefecto) ? ValorDefecto : null;
    }

    public partial class UnidadGestion
    {
        TrackableCollection<EstructuraUnidadGestion> _estructuras;

        /// <summary>The unit's structures; each one added knows its unit.</summary>
        public TrackableCollection<EstructuraUnidadGestion> EstructurasUnidadesGestion
        {
            get
            {
                if (_estructuras != null) return _estructuras;
                _estructuras = new TrackableCollection<EstructuraUnidadGestion>();
                _estructuras.CollectionChanged += (s, e) =>
                {
                    foreach (EstructuraUnidadGestion x in e.NewItems ?? new EstructuraUnidadGestion[0])
                        if (x.UnidadGestion == null) x.UnidadGestion = this;
                };
                return _estructuras;
            }
        }
        /// <summary>The categories of the unit's structures.</summary>
        public List<CategoriaProducto> Categorias => EstructurasUnidadesGestion.Where(x => x.Categoria != null).Select(x => x.Categoria).ToList();
    }
}
