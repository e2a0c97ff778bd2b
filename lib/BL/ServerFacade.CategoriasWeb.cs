using System.Data;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;

namespace IPoint.Server.BL
{
    // Web category attributes per web, of products or of SKUs (ConfiguracionCategoriasWeb).
    public partial class ServerFacade
    {
        /// <summary>The attributes of every web (SKU ones or product ones): WEB, Atributo, Nombre, Tipo_Dato, Query.</summary>
        public DataTable GetCategoriasWeb(bool esSKU, QueryHelper qh = null)
            => Run(qh, q => Store.Table(q, "SELECT \"Web\" AS \"WEB\", \"Atributo\", \"Nombre\", \"TipoDato\" AS \"Tipo_Dato\", \"Query\" FROM \"CategoriaWeb\" " +
                "WHERE \"EsSKU\" = @p0 ORDER BY \"Web\", \"Atributo\"", esSKU));

        public void SaveCategoriasWebAtributos(string web, string atributo, string nombre, string tipoDato, string query, bool esSKU, QueryHelper qh = null)
            => Run(qh, q =>
            {
                if (Store.Scalar(q, "SELECT 1 FROM \"CategoriaWeb\" WHERE \"Web\" = @p0 AND \"Atributo\" = @p1 AND \"EsSKU\" = @p2", web, atributo, esSKU) != null)
                    throw new BusinessException("El atributo " + atributo + " ya existe para la web " + web, ExceptionType.Validation);
                Store.Execute(q, "INSERT INTO \"CategoriaWeb\" (\"Web\", \"Atributo\", \"Nombre\", \"TipoDato\", \"Query\", \"EsSKU\") VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    web, atributo, nombre, tipoDato, query, esSKU);
            });

        /// <summary>Rewrites the attribute found by its old web and attribute (given as "Atributo_n" or as the bare n).</summary>
        public void UpdateCategoriasWebAtributos(string oldWeb, string oldAtributo, string web, string atributo, string nombre, string tipoDato, string query, bool esSKU, QueryHelper qh = null)
            => Run(qh, q =>
            {
                if (Store.Execute(q, "UPDATE \"CategoriaWeb\" SET \"Web\" = @p2, \"Atributo\" = @p3, \"Nombre\" = @p4, \"TipoDato\" = @p5, \"Query\" = @p6 " +
                    "WHERE \"Web\" = @p0 AND \"Atributo\" IN (@p1, 'Atributo_' || @p1) AND \"EsSKU\" = @p7", oldWeb, oldAtributo, web, atributo, nombre, tipoDato, query, esSKU) == 0)
                    throw new BusinessException("No se encontró el atributo " + oldAtributo + " de la web " + oldWeb, ExceptionType.Validation);
            });
    }
}
