using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Saves a company SKU with its cost, properties, prices and its SKU; its components become the given list.</summary>
        public void SaveSKUEmpresa(SKUEmpresa sku, List<SKUComponente> componentes, QueryHelper qh = null)
            => Run(qh, q =>
            {
                foreach (var c in sku.Componentes.Where(x => !componentes.Contains(x)).ToList()) sku.Componentes.RemoveWithDelete(c);
                foreach (var c in componentes.Where(x => !sku.Componentes.Contains(x)))
                {
                    c.Compuesto = sku;
                    sku.Componentes.Add(c);
                }
                if (sku.SKU != null && sku.SKU.ChangeTracker.State == ObjectState.Modified) Store.Save(q, sku.SKU);
                if (sku.Costo != null && sku.Costo.ChangeTracker.State == ObjectState.Modified) Store.Save(q, sku.Costo);
                Store.Save(q, sku);
            });
    }
}
