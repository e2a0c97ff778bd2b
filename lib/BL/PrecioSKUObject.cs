using System;
using System.ComponentModel;
using IPoint.Entities;

namespace IPoint.Common.BL.ParamObjects
{
    // A row of the price list editor: the SKU's price in the list and the real price of the same SKU in the base list.
    public partial class PrecioSKUObject : INotifyPropertyChanged
    {
        public PrecioSKUObject(PrecioSKUSelectionData precio, decimal? precioBaseReal)
        {
            Precio = precio;
            PrecioBaseReal = precioBaseReal;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PrecioSKUSelectionData Precio { get; }
        public decimal? PrecioBaseReal { get; set; }
        // Whether the row passed the last SKU search.
        public bool IsVisible { get; set; } = true;
        // Changed by the user since it was loaded: saved even when its value equals the stored one.
        public bool Modificado { get; private set; }

        public decimal PrecioComun { get => Precio.Precio; set => SetPrecioComun(value, true); }
        public double Porcentaje { get => Precio.Porcentaje; set => SetPorcentaje(value, true); }
        public decimal PrecioMasIVA { get => Precio.PrecioMasIVA; set => SetPrecioMasIVA(value, true); }

        // A null price (none known) leaves the row as it is.
        public void SetPrecioComun(decimal? precio, bool modificado)
        {
            if (precio == null) return;
            Precio.Precio = precio.Value;
            Changed(modificado, nameof(PrecioComun), nameof(PrecioMasIVA));
        }

        public void SetPrecioMasIVA(decimal precioMasIVA, bool modificado)
            => SetPrecioComun(Math.Round(precioMasIVA / (1 + Precio.TasaIVA / 100), 2), modificado);

        public void SetPorcentaje(double porcentaje, bool modificado)
        {
            Precio.Porcentaje = porcentaje;
            Changed(modificado, nameof(Porcentaje));
        }

        void Changed(bool modificado, params string[] props)
        {
            if (modificado) Modificado = true;
            foreach (var p in props) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        }
    }
}
