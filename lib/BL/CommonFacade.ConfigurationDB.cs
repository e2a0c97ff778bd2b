using IPoint.BL;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The database-wide value of a configurable parameter (set on the commercial group level); null when unset.</summary>
        public string GetConfigurationDBValue(string codigo)
            => Run(null, q => Store.Scalar(q, "SELECT i.\"Valor\" FROM \"ParametroInst\" i JOIN \"Parametro\" p ON p.\"IDParametro\" = i.\"IDParametro\" " +
                                              "WHERE p.\"Codigo\" = @p0 AND i.\"Entidad\" = @p1 ORDER BY i.\"IDEntidadSistema\" LIMIT 1", codigo, Entidad.GrupoComercial) as string);
    }
}
