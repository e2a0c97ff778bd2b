/*
 * Models a branch's sales target, by unit count and by amount, over a validity range and a number
 * of selling days. Most values go through Set, while Codigo, Descripcion and Tipo are plain
 * auto-properties.
 */
using System;

namespace IPoint.Entities
{
    public enum TipoObjetivo { Mes = 0, Periodo = 1 }
    /// <summary>
    /// The members have no explicit values, so Enero is 0 and Diciembre is 11: each value is the
    /// month number minus one.
    /// </summary>
    public enum Mes { Enero, Febrero, Marzo, Abril, Mayo, Junio, Julio, Agosto, Setiembre, Octubre, Noviembre, Diciembre }

    /// <summary>A sales target of a branch for a month or a period.</summary>
    public partial class ObjetivoSucursal : EntityBase
    {
        int _cantidadDiasVenta, _dato1; decimal _objetivoUnidades, _objetivoMonto; DateTime _vigenciaDesde; DateTime? _vigenciaHasta;
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public TipoObjetivo Tipo { get; set; }
        public int CantidadDiasVenta { get => _cantidadDiasVenta; set => Set(ref _cantidadDiasVenta, value); }
        /// <summary>1 when the amounts include VAT.</summary>
        public int Dato1 { get => _dato1; set => Set(ref _dato1, value); }
        public DateTime VigenciaDesde { get => _vigenciaDesde; set => Set(ref _vigenciaDesde, value); }
        public DateTime? VigenciaHasta { get => _vigenciaHasta; set => Set(ref _vigenciaHasta, value); }
        public decimal ObjetivoUnidades { get => _objetivoUnidades; set => Set(ref _objetivoUnidades, value); }
        public decimal ObjetivoMonto { get => _objetivoMonto; set => Set(ref _objetivoMonto, value); }
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
        /// <summary>
        /// IDSucursal holds the branch key through Fk and may be null; it sits alongside the
        /// Sucursal reference.
        /// </summary>
        public long? IDSucursal { get => Fk(); set => Fk(value); }
    }
}
