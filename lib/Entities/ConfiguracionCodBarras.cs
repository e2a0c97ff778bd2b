using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Utils;

namespace IPoint.Entities
{
    /// <summary>The barcode layout of a company (none: every company) and management unit: its segments by position.</summary>
    public partial class ConfiguracionCodBarras : EntityBase
    {
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
        public long? IDUnidadGestion { get => Fk(); set => Fk(value); }
        public TrackableCollection<ConfiguracionCodBarrasItem> Items { get; } = new TrackableCollection<ConfiguracionCodBarrasItem>();
        public List<ConfiguracionCodBarrasItem> OrderedItems => Items.OrderBy(x => x.Posicion).ToList();
        /// <summary>Longest value of each kind of segment (category segments take the category's digits).</summary>
        public Dictionary<TipoItemCodigo, int> LargosMaximos { get; } = new Dictionary<TipoItemCodigo, int>();

        public void AddItem(ConfiguracionCodBarrasItem item)
        {
            item.MaxLargo = item.TipoItemCodigo == TipoItemCodigo.Categoria ? item.Categoria?.CantidadDigitos ?? 0
                : LargosMaximos.TryGetValue(item.TipoItemCodigo, out var l) ? l : 0;
            Items.Add(item);
            ItemMoved();
        }

        public void RemoveItem(ConfiguracionCodBarrasItem item)
        {
            Items.RemoveWithDelete(item);
            ItemMoved();
        }

        /// <summary>Tells the screen that the order of the items changed.</summary>
        public void ItemMoved() => OnPropertyChanged(nameof(OrderedItems));
    }

    public partial class ConfiguracionCodBarrasItem : EntityBase
    {
        TipoItemCodigo _tipo;
        int _posicion, _desde = 1, _digitos, _maxLargo;
        string _separador;
        bool _isSeparadorEnabled;
        public long? IDConfiguracionCodBarras { get => Fk(); set => Fk(value); }
        public TipoItemCodigo TipoItemCodigo { get => _tipo; set => Set(ref _tipo, value); }
        public CategoriaProducto Categoria { get => Ref<CategoriaProducto>(); set => Ref(value); }
        public long? IDCategoriaProducto => GetFK("IDCategoria");
        public int Posicion { get => _posicion; set => Set(ref _posicion, value); }
        /// <summary>First character of the segment's value that goes into the code (1 = the first).</summary>
        public int Desde { get => _desde; set => Set(ref _desde, value); }
        public int Digitos { get => _digitos; set => Set(ref _digitos, value); }
        public int MaxLargo { get => _maxLargo; set => Set(ref _maxLargo, value); }
        public string Separador { get => _separador; set => Set(ref _separador, value); }
        /// <summary>Whether a separator may be typed (a database setting, not stored per item).</summary>
        public bool IsSeparadorEnabled { get => _isSeparadorEnabled; set => Set(ref _isSeparadorEnabled, value); }
    }
}
