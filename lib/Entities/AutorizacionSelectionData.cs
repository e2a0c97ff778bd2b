using System;

namespace IPoint.Entities
{
    /// <summary>A row of a list of authorizations.</summary>
    public partial class AutorizacionSelectionData : EntitySelectionData<Autorizacion>
    {
        public DateTime Fecha { get; set; }
        public string Usuario { get; set; }
        public string Funcion { get; set; }
        public string Motivo { get; set; }
    }
}
