using System;

namespace IPoint.Entities
{
    /// <summary>A cash count of a register: the one that opens a session or the one that closes it.</summary>
    public partial class ArqueoCaja : EntityBase
    {
        public long IDArqueoCaja { get => ID; set => ID = value; }
        public DateTime Fecha { get; set; }
        public bool EsApertura { get; set; }
        public decimal Total { get; set; }
        public Caja Caja { get => Ref<Caja>(); set => Ref(value); }
    }

    public partial class ArqueoCajaSelectionData : EntitySelectionData<ArqueoCaja>
    {
        public DateTime Fecha { get; set; }
        public bool EsApertura { get; set; }
        public decimal Total { get; set; }
    }
}
