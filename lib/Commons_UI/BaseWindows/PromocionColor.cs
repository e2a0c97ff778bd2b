using System;
using System.Linq;
using System.Windows.Media;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    // The rule screens edit a rule's colour as a WPF colour; Entities (no WPF) stores it in
    // Promocion.Color as "A;R;G;B" (or "R;G;B"), which ComisionesGeneradas reads the same way.
    public static class PromocionColor
    {
        extension(Promocion p)
        {
            public Color RealColor
            {
                get
                {
                    var c = (p.Color ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => byte.TryParse(x, out var b) ? (byte?)b : null).ToList();
                    if (c.Contains(null)) return Colors.Black;
                    if (c.Count == 3) return Color.FromRgb(c[0].Value, c[1].Value, c[2].Value);
                    if (c.Count == 4) return Color.FromArgb(c[0].Value, c[1].Value, c[2].Value, c[3].Value);
                    return Colors.Black;
                }
                set => p.Color = value.A + ";" + value.R + ";" + value.G + ";" + value.B;
            }
        }
    }
}
