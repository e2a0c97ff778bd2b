using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The companies with their branches, by name, read through the screen's helper.</summary>
        public static List<Empresa> GetAllEmpresas(QueryHelper qh)
            => Run(qh, q => Store.GetAll<Empresa>(q, false, false, new Expression<Func<Empresa, object>>[] { x => x.Sucursales }))
                .OrderBy(x => x.Nombre).ToList();
    }
}
