using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The property names in use on products and SKUs, by name.</summary>
        public List<PropiedadProductoLOV> GetPropiedadesProductos(QueryHelper qh = null)
            => Run(qh, q => Store.Table(q, "SELECT DISTINCT \"Nombre\" FROM \"PropiedadProducto\" WHERE \"Nombre\" IS NOT NULL ORDER BY 1"))
                .Rows.Cast<System.Data.DataRow>().Select(r => new PropiedadProductoLOV { Nombre = (string)r[0] }).ToList();

        /// <summary>For each company product given, its values of the named properties (name -> value).</summary>
        public Dictionary<long, Dictionary<string, string>> GetPropiedadesProductosAsignadas(List<long> idsProductoEmpresa, List<string> nombres, QueryHelper qh = null)
            => Asignadas("IDProductoEmpresa", idsProductoEmpresa, nombres, qh);

        /// <summary>For each company SKU given, its values of the named properties (name -> value).</summary>
        public Dictionary<long, Dictionary<string, string>> GetPropiedadesSKUsAsignadas(List<long> idsSKUEmpresa, List<string> nombres, QueryHelper qh = null)
            => Asignadas("IDSKUEmpresa", idsSKUEmpresa, nombres, qh);

        Dictionary<long, Dictionary<string, string>> Asignadas(string col, List<long> ids, List<string> nombres, QueryHelper qh)
            => Filter<PropiedadProducto>(qh, false, Store.Q(col) + " = ANY(@p0) AND \"Nombre\" = ANY(@p1)", ids.ToArray(), nombres.ToArray())
                .OrderBy(p => p.ID)
                .GroupBy(p => col == "IDSKUEmpresa" ? p.IDSKUEmpresa.Value : p.IDProductoEmpresa.Value)
                .ToDictionary(g => g.Key, g => g.GroupBy(p => p.Nombre).ToDictionary(n => n.Key, n => n.First().Valor));

        /// <summary>Sets each value on its company product: a blank value removes the property.</summary>
        public void SavePopiedadesProducto(List<PropiedadProductoEdit> cambios)
            => Guardar("IDProductoEmpresa", cambios.Select(c => (c.ID_ProductoEmpresa, c.Nombre_Propiedad, c.Valor_Propiedad)));

        /// <summary>Sets each value on its company SKU: a blank value removes the property.</summary>
        public void SavePopiedadesSKU(List<PropiedadSKUEdit> cambios)
            => Guardar("IDSKUEmpresa", cambios.Select(c => (c.ID_SKUEmpresa, c.Nombre_Propiedad, c.Valor_Propiedad)));

        void Guardar(string col, IEnumerable<(long id, string nombre, string valor)> cambios)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                foreach (var c in cambios)
                {
                    string where = Store.Q(col) + " = @p0 AND \"Nombre\" = @p1";
                    if (string.IsNullOrWhiteSpace(c.valor))
                    {
                        Store.Execute(q, "DELETE FROM \"PropiedadProducto\" WHERE " + where, c.id, c.nombre);
                        continue;
                    }
                    var p = Store.GetAll<PropiedadProducto>(q, false, false, null, where, c.id, c.nombre).OrderBy(x => x.ID).FirstOrDefault()
                        ?? new PropiedadProducto { Nombre = c.nombre };
                    if (col == "IDSKUEmpresa") p.IDSKUEmpresa = c.id; else p.IDProductoEmpresa = c.id;
                    p.Valor = c.valor.Trim();
                    Store.Save(q, p);
                }
            }));

        /// <summary>Removes the property of that name from every product and SKU.</summary>
        public void DeletePopiedadesProducto(string nombre)
            => Run(null, q => Store.Execute(q, "DELETE FROM \"PropiedadProducto\" WHERE \"Nombre\" = @p0", nombre));

        /// <summary>The products that hold the named property more than once, each with its entries.</summary>
        public List<IGrouping<long, PropiedadProducto>> GetPropiedadesProductosAsignadasRepetidas(string nombre, QueryHelper qh = null)
            => Repetidas("IDProductoEmpresa", nombre, qh);

        /// <summary>The SKUs that hold the named property more than once, each with its entries.</summary>
        public List<IGrouping<long, PropiedadProducto>> GetPropiedadesSKUAsignadasRepetidas(string nombre, QueryHelper qh = null)
            => Repetidas("IDSKUEmpresa", nombre, qh);

        List<IGrouping<long, PropiedadProducto>> Repetidas(string col, string nombre, QueryHelper qh)
            => Filter<PropiedadProducto>(qh, false, Store.Q(col) + " IS NOT NULL AND \"Nombre\" = @p0", nombre)
                .OrderBy(p => p.ID)
                .GroupBy(p => col == "IDSKUEmpresa" ? p.IDSKUEmpresa.Value : p.IDProductoEmpresa.Value)
                .Where(g => g.Count() > 1).ToList();
    }
}
