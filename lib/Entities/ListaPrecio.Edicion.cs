using System;
using IPoint.Commons.Utils;

namespace IPoint.Commons.Utils
{
    /// <summary>How a list rounds the prices it computes: to cents (none), to whole units, tens or hundreds.</summary>
    public enum TipoRedondeo { Ninguno = 0, Unidad = 1, Decena = 2, Centena = 3 }
}

namespace IPoint.Entities
{
    public partial class ListaPrecio
    {
        public TipoRedondeo TipoRedondeo { get; set; }
        string _colorFuente, _colorFondo;
        // Colours as WPF colour text ("#AARRGGBB"), bound to the editor's brushes.
        public string MediaColorFuente { get => _colorFuente; set => Set(ref _colorFuente, value); }
        public string MediaColorFondo { get => _colorFondo; set => Set(ref _colorFondo, value); }
        // 0: no season.
        public long IDTemporada { get => Fk() ?? 0; set => Fk(value == 0 ? (long?)null : value); }
    }

    public partial class ListaPrecioSelectionData
    {
        public TipoRedondeo TipoRedondeo { get; set; }
        public string MediaColorFuente { get; set; }
        public string MediaColorFondo { get; set; }
        public string Temporada { get; set; }

        /// <summary>A computed price rounded as the list says (half away from zero).</summary>
        public decimal Redondear(decimal precio)
        {
            decimal paso = TipoRedondeo == TipoRedondeo.Unidad ? 1 : TipoRedondeo == TipoRedondeo.Decena ? 10 : TipoRedondeo == TipoRedondeo.Centena ? 100 : 0.01m;
            return Math.Round(precio / paso, MidpointRounding.AwayFromZero) * paso;
        }
    }
}
