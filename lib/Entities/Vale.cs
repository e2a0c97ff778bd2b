/*
 * A customer voucher with series, number, amount and the dates of its life. Only the expiry,
 * print, cancellation and gift-card fields go through Set; the rest are plain auto-properties.
 */
using System;

namespace IPoint.Entities
{
    /// <summary>A voucher issued to a customer: used when FechaUtilizacion is set, cancelled when FechaCancelacion is.</summary>
    public partial class Vale : EntityBase
    {
        DateTime? _fechaCancelacion, _vencimiento, _fechaImpresion;
        string _comentariosCancelacion, _codigoGiftCard;
        public string Serie { get; set; }
        public long Numero { get; set; }
        /// <summary>
        /// Serie "A" with Numero 15 gives "A-15". A null Serie gives "-15", since string
        /// concatenation treats null as empty.
        /// </summary>
        public string SerieYNroInterno => Serie + "-" + Numero;
        public decimal Monto { get; set; }
        public string Referencia { get; set; }
        public string Comentarios { get; set; }
        public bool IsValeManual { get; set; }
        /// <summary>
        /// Non-nullable, so an unset creation date reads DateTime.MinValue.
        /// </summary>
        public DateTime FechaCreacion { get; set; }
        public DateTime? FechaUtilizacion { get; set; }
        public DateTime? Vencimiento { get => _vencimiento; set => Set(ref _vencimiento, value); }
        public DateTime? FechaImpresion { get => _fechaImpresion; set => Set(ref _fechaImpresion, value); }
        public DateTime? FechaCancelacion { get => _fechaCancelacion; set => Set(ref _fechaCancelacion, value); }
        public string ComentariosCancelacion { get => _comentariosCancelacion; set => Set(ref _comentariosCancelacion, value); }
        public string CodigoGiftCard { get => _codigoGiftCard; set => Set(ref _codigoGiftCard, value); }
        /// <summary>
        /// Customer and branch keys read 0 when unset, while the currency key stays nullable.
        /// </summary>
        public long IDCliente { get => Fk() ?? 0; set => Fk(value); }
        public long IDSucursal { get => Fk() ?? 0; set => Fk(value); }
        public long? IDMoneda { get => Fk(); set => Fk(value); }
    }
}
