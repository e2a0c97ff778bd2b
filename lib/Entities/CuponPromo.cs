using System;

namespace IPoint.Entities
{
    /// <summary>A promotion coupon worth an amount, valid until its due date, used once.</summary>
    public partial class CuponPromo : EntityBase
    {
        string _texto; decimal _monto; DateTime _fechaEmision, _fechaVencimiento; DateTime? _fechaUso;
        public long IDCuponPromo { get => ID; set => ID = value; }
        public string Texto { get => _texto; set => Set(ref _texto, value); }
        public decimal Monto { get => _monto; set => Set(ref _monto, value); }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public long? IDMoneda { get => Fk(); set => Fk(value); }
        public DateTime FechaEmision { get => _fechaEmision; set => Set(ref _fechaEmision, value); }
        public DateTime FechaVencimiento { get => _fechaVencimiento; set => Set(ref _fechaVencimiento, value); }
        public DateTime? FechaUso { get => _fechaUso; set => Set(ref _fechaUso, value); }

        /// <summary>The coupon's number: its ID followed by two check digits (98 - ID*100 mod 97).</summary>
        public string Codigo => GetCodigo(ID);

        public static string GetCodigo(long id) => id + (98 - id * 100 % 97).ToString("00");

        /// <summary>The ID a coupon number stands for; null when it is not a valid number.</summary>
        public static long? GetIDFromCodigo(string codigo)
        {
            codigo = codigo?.Trim();
            if (codigo == null || codigo.Length < 3 || !long.TryParse(codigo.Substring(0, codigo.Length - 2), out long id) || id <= 0) return null;
            return GetCodigo(id) == codigo ? id : (long?)null;
        }
    }

    public partial class CuponPromoSelectionData : EntitySelectionData<CuponPromo>
    {
        public string Texto { get; set; }
        public decimal Monto { get; set; }
        public string Moneda { get; set; }
        public DateTime FechaEmision { get; set; }
        public DateTime FechaVencimiento { get; set; }
        public DateTime? FechaUso { get; set; }
        /// <summary>The coupon number, in the column shown only after authorization.</summary>
        public string CodigoEncriptado { get; set; }
    }
}
