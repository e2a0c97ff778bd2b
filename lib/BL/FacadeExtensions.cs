using System;
using System.Linq;
using System.Linq.Expressions;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace IPoint.Common.BL
{
    // Extensions, so that calls of these shapes reach them while no instance overload changes meaning or turns ambiguous.
    public static class FacadeExtensions
    {
        /// <summary>The T by id with only its own columns; forceJoin also loads the include paths.</summary>
        public static T GetEmptyObjectByID<T>(this CommonFacade facade, long id, QueryHelper qHelper, bool forceJoin, params Expression<Func<T, object>>[] includes) where T : EntityBase
            => forceJoin ? facade.GetEmptyObjectByID(id, qHelper, false, includes) : facade.GetEmptyObjectByID<T>(id, qHelper, false);

        /// <summary>A new value of the category with the colour given as "R,G,B" in decimal (empty: no colour).</summary>
        public static ValorCategoria AddValorToCategoria(this ServerFacade facade, EntityID<CategoriaProducto> categoria, string codigo, string valor, long? idValorPadre, string rgb)
        {
            int? color = null;
            if (!string.IsNullOrWhiteSpace(rgb))
            {
                var p = rgb.Split(',').Select(x => byte.TryParse(x.Trim(), out var b) ? (int?)b : null).ToList();
                if (p.Count != 3 || p.Any(x => x == null))
                    throw new BusinessException(ResourceHelper.GetExceptionMsg("valorCategoriaInvalido", valor, "", "color " + rgb));
                color = unchecked((int)0xFF000000) | p[0].Value << 16 | p[1].Value << 8 | p[2].Value;
            }
            return facade.AddValorToCategoria(categoria, codigo, valor, idValorPadre, color);
        }
    }
}
