/*
 * A category value with its code, text, optional ARGB color and deleted flag. It links to its
 * category and to a parent value, and tracks its child values. Color is a System.Drawing view over
 * ColorRGB.
 */
using System.Collections.ObjectModel;
using System.Drawing;

namespace IPoint.Entities
{
    /// <summary>A value of a category; a value of a child category hangs from a value of its parent.</summary>
    public partial class ValorCategoria : EntityBase
    {
        string _codigo, _valor;
        int? _colorRGB;
        bool _borrado, _selected;
        public long IDValorCategoria { get => ID; set => ID = value; }
        public string Codigo { get => _codigo; set => Set(ref _codigo, value); }
        public string Valor { get => _valor; set => Set(ref _valor, value); }
        /// <summary>
        /// Color is derived from this field, so a real change of ColorRGB also announces Color.
        /// </summary>
        public int? ColorRGB { get => _colorRGB; set { if (Set(ref _colorRGB, value)) OnPropertyChanged(nameof(Color)); } }
        public bool Borrado { get => _borrado; set => Set(ref _borrado, value); }
        public CategoriaProducto Categoria { get => Ref<CategoriaProducto>(); set => Ref(value); }
        public long? IDCategoria { get => GetFK("IDCategoria"); set => SetFK("IDCategoria", value); }
        public ValorCategoria ValorPadre { get => Ref<ValorCategoria>(); set => Ref(value); }
        public TrackableCollection<ValorCategoria> ValoresHijos { get; } = new TrackableCollection<ValorCategoria>();

        // Screen state, not stored.
        public int Level { get; set; }
        public ObservableCollection<ValorCategoria> Hijos { get; set; }
        /// <summary>
        /// Raises the change every time, even when the value is the same.
        /// </summary>
        public bool Selected { get => _selected; set { _selected = value; OnPropertyChanged(nameof(Selected)); } }

        public Color Color
        {
            // Null reads as Color.Empty, and Color.Empty writes null. Any other color round-trips
            // through ToArgb, alpha included.
            get => ColorRGB.HasValue ? Color.FromArgb(ColorRGB.Value) : Color.Empty;
            set => ColorRGB = value.IsEmpty ? (int?)null : value.ToArgb();
        }

        /// <summary>
        /// Null parts become empty: Valor "Red" with no code gives "Red ()".
        /// </summary>
        public string ValorYCodigo => Valor + " (" + Codigo + ")";
        /// <summary>
        /// Valor first, then Codigo, then the base ToString.
        /// </summary>
        public override string ToString() => Valor ?? Codigo ?? base.ToString();
    }
}
