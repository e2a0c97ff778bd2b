/*
 * Maintenance of product categories and their values. It covers loading the full graph, saving and
 * editing a category, soft deletes, adding and editing values under one shared check, and merging
 * two values into one. Every lookup by ID goes through Existing, so a missing entity surfaces as
 * EntityNotFoundException. Every value write passes CheckValor before SaveObject, so an invalid
 * value is never stored. The merge works in raw SQL inside one transaction. It finds the columns
 * pointing at ValorCategoria in the PostgreSQL catalog, so new referencing tables are picked up
 * without code changes.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        #region Product categories and their values

        /// <summary>Every category with its parent, children and values, all linked in one graph.</summary>
        // With the child values of each value: the values screen of a sub-category lists them under the parent's values.
        public List<CategoriaProducto> GetAllCategoriaProducto(bool startTracking, QueryHelper qh = null)
            => GetAllObject<CategoriaProducto>(qh, startTracking, x => x.Valores[0].ValoresHijos).OrderBy(x => x.Nombre).ToList();

        /// <summary>
        /// Any missing entity gives the categoriaNoEncontrada message, values included.
        /// </summary>
        static T Existing<T>(T e) where T : EntityBase => e ?? throw new EntityNotFoundException(ResourceHelper.GetExceptionMsg("categoriaNoEncontrada"));

        public void SaveCategoria(CategoriaProducto c)
        {
            // UpdateCategoria also ends here, so an edit cannot blank the code or the name.
            if (string.IsNullOrWhiteSpace(c.Codigo) || string.IsNullOrWhiteSpace(c.Nombre))
                throw new BusinessException(ResourceHelper.GetExceptionMsg("valorCategoriaInvalido", c.Codigo, c.Nombre, "código y nombre"));
            SaveObject(c);
        }

        /// <summary>Updates only the fields of the category's popup; a numeric category needs numeric values.</summary>
        public void UpdateCategoria(EntityID<CategoriaProducto> id, string codigo, string nombre, int cantidadDigitos, bool esNumerico, bool permiteRepetirCodigos)
        {
            var c = Existing(GetObjectByID<CategoriaProducto>(id.ID));
            // Every stored value counts, deleted ones included. Example: values "10" and "12"
            // allow switching to numeric, but a value "XL" refuses it.
            if (esNumerico && c.Valores.Any(v => !long.TryParse(v.Valor, out _)))
                throw new BusinessException(ResourceHelper.GetExceptionMsg("invalidaConvertionTipoCategoria"));
            c.Codigo = codigo;
            c.Nombre = nombre;
            c.CantidadDigitos = cantidadDigitos;
            c.EsNumerico = esNumerico;
            c.PermiteRepetirCodigos = permiteRepetirCodigos;
            // Saving through SaveCategoria repeats the code and name check on the new text.
            SaveCategoria(c);
        }

        /// <summary>Puts a category with no child categories, and its values, in the recycle bin.</summary>
        public void DeleteCategoria(EntityID<CategoriaProducto> id)
        {
            var c = Existing(GetObjectByID<CategoriaProducto>(id.ID));
            // Only TieneHijasActivas blocks the delete. The message formats the category itself.
            if (c.TieneHijasActivas)
                throw new BusinessException(string.Format(Commons.Properties.Messages.DeleteCategoriaWithChildren, c));
            DeleteObject(c);
        }

        public ValorCategoria GetValoCategoriaByID(long id) => GetObjectByID<ValorCategoria>(id);

        // The value's code fits the category's digits and is not repeated (unless allowed); a numeric category takes numbers.
        void CheckValor(CategoriaProducto c, ValorCategoria v)
        {
            string error = null;
            // Checks run in this order, and only the first failure is reported. Example: with
            // CantidadDigitos 4, code "12345" reports the digit limit even if it is also repeated.
            // CantidadDigitos 0 means no limit. The repeat check compares codes case-sensitively
            // against the category's other non-deleted values.
            if (string.IsNullOrWhiteSpace(v.Codigo) || string.IsNullOrWhiteSpace(v.Valor)) error = "código y valor";
            else if (c.CantidadDigitos > 0 && v.Codigo.Length > c.CantidadDigitos) error = "código de más de " + c.CantidadDigitos + " dígitos";
            else if (c.EsNumerico && !long.TryParse(v.Valor, out _)) error = "no es un número";
            else if (c.CategoriaPadre != null && v.GetFK("IDValorPadre") == null) error = "falta el valor padre";
            else if (!c.PermiteRepetirCodigos && c.Valores.Any(x => x.ID != v.ID && !x.Borrado && x.Codigo == v.Codigo)) error = "código repetido";
            // The message names the value's text, the category and the failed rule.
            if (error != null) throw new BusinessException(ResourceHelper.GetExceptionMsg("valorCategoriaInvalido", v.Valor, c.Nombre, error));
        }

        public ValorCategoria AddValorToCategoria(EntityID<CategoriaProducto> categoria, string codigo, string valor, long? idValorPadre, int? colorRGB)
        {
            var c = Existing(GetObjectByID<CategoriaProducto>(categoria.ID));
            // Linking the category lets CheckValor see the category's parent and its existing
            // values.
            var v = new ValorCategoria { Codigo = codigo, Valor = valor, ColorRGB = colorRGB, Categoria = c };
            // A null parent only passes CheckValor when the category has no parent category.
            v.SetFK("IDValorPadre", idValorPadre);
            // Checked before SaveObject, so nothing is written when the value is refused.
            CheckValor(c, v);
            SaveObject(v);
            return v;
        }

        public void UpdateValorCategoria(EntityID<ValorCategoria> id, string codigo, string valor, int? colorRGB, bool borrado)
        {
            var v = Existing(GetObjectByID<ValorCategoria>(id.ID));
            v.Codigo = codigo;
            v.Valor = valor;
            v.ColorRGB = colorRGB;
            // Passing false restores a deleted value, which then takes part in the repeat check
            // again.
            v.Borrado = borrado;
            // A value without a category looks up ID 0, and if nothing has that ID, Existing
            // throws.
            CheckValor(Existing(GetObjectByID<CategoriaProducto>(v.IDCategoria ?? 0)), v);
            SaveObject(v);
        }

        /// <summary>Marks the value deleted (products keep it); refused while it has values hanging from it.</summary>
        public void DeleteValorCategoria(EntityID<ValorCategoria> id)
        {
            var v = Existing(GetObjectByID<ValorCategoria>(id.ID));
            // Only children that are not deleted block the delete.
            if (v.ValoresHijos.Any(x => !x.Borrado))
                throw new BusinessException(string.Format(Commons.Properties.Messages.DeleteValorWithChildren, v));
            // A soft delete: the row stays, so products that point at it keep working.
            v.Borrado = true;
            SaveObject(v);
        }

        /// <summary>Points every reference to the removed value (products, child values...) at the kept one, then deletes the removed value.</summary>
        public void UnificarValroresCategorias(long idValorDestino, long idValorEliminar)
        {
            // Merging a value into itself would end by deleting it, so it is refused before any
            // SQL.
            if (idValorDestino == idValorEliminar) throw new BusinessException(ResourceHelper.GetExceptionMsg("valorCategoriaInvalido", idValorEliminar, "", "mismo valor"));
            // All repointing and the final delete share one transaction.
            Run(null, q => Store.InTransaction(q, () =>
            {
                // One row per referencing (table, column) pair, taken from the foreign keys whose
                // target is ValorCategoria, self-references included.
                var refs = Store.Rows(q, "SELECT cl.relname AS t, a.attname AS c FROM pg_constraint k JOIN pg_class cl ON cl.oid = k.conrelid " +
                                         "JOIN pg_attribute a ON a.attrelid = k.conrelid AND a.attnum = ANY(k.conkey) " +
                                         "WHERE k.contype = 'f' AND k.confrelid = '\"ValorCategoria\"'::regclass");
                foreach (var r in refs)
                {
                    string t = Store.Q((string)r["t"]), c = Store.Q((string)r["c"]);
                    // In a join table the row that the kept value already has goes instead of being doubled.
                    var pk = Store.Rows(q, "SELECT a.attname AS c FROM pg_index i JOIN pg_attribute a ON a.attrelid = i.indrelid AND a.attnum = ANY(i.indkey) " +
                                           "WHERE i.indisprimary AND i.indrelid = @p0::regclass", t).Select(x => (string)x["c"]).ToList();
                    // This runs only when the column is part of a primary key of two or more
                    // columns. Example: key (IDProducto, IDValorCategoria), kept value 3, removed
                    // value 5. Row (7,5) is deleted when (7,3) exists, and (8,5) is then updated
                    // to (8,3).
                    if (pk.Contains((string)r["c"]) && pk.Count > 1)
                        Store.Execute(q, "DELETE FROM " + t + " o WHERE o." + c + " = @p1 AND EXISTS (SELECT 1 FROM " + t + " n WHERE n." + c + " = @p0" +
                                         string.Concat(pk.Where(x => x != (string)r["c"]).Select(x => " AND n." + Store.Q(x) + " = o." + Store.Q(x))) + ")",
                            idValorDestino, idValorEliminar);
                    // Points every remaining reference at the kept value.
                    Store.Execute(q, "UPDATE " + Store.Q((string)r["t"]) + " SET " + Store.Q((string)r["c"]) + " = @p0 WHERE " + Store.Q((string)r["c"]) + " = @p1",
                        idValorDestino, idValorEliminar);
                }
                // Deleted last, once no foreign key points at it any more.
                Store.Execute(q, "DELETE FROM \"ValorCategoria\" WHERE \"IDValorCategoria\" = @p0", idValorEliminar);
            }));
        }

        #endregion
    }
}
