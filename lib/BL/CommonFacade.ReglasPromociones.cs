using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        // What the promotion rule screens read for their test invoices (MtoReglasPromociones, MtoGrupoReglasPromociones).

        /// <summary>
        /// The values in force on the date: for each variable name, the latest value valid from that
        /// date or before, of the facade's company (of every company when the facade has none).
        /// </summary>
        public List<VariableNegocio> GetEffectiveVariablesNegocio(DateTime fecha, QueryHelper qh = null)
        {
            Empresa empresa = Empresa;
            return Filter<VariableNegocio>(qh, false, "\"ValidoDesde\" <= @p0", fecha)
                .Where(v => empresa == null || v.GetFK("IDEmpresa") == empresa.ID)
                .GroupBy(v => new { v.Nombre, Empresa = v.GetFK("IDEmpresa") })
                .Select(g => g.OrderByDescending(v => v.ValidoDesde).ThenByDescending(v => v.ID).First())
                .OrderBy(v => v.Nombre).ToList();
        }

        /// <summary>
        /// Puts the invoice customer's account in each external system on every line, as
        /// "Linea.Cliente_&lt;system code&gt;", for the rules; reads the accounts when none are loaded.
        /// </summary>
        public void LoadClienteSistemasExternosProperties(Factura f, QueryHelper qh = null)
        {
            var cliente = f?.Cliente;
            if (cliente == null) return;
            if (cliente.ID != 0 && cliente.CuentasSistExterno.Count == 0)
                cliente.CuentasSistExterno.Load(Filter<CuentaSistExterno>(qh, true, Store.Q("ID" + cliente.GetType().Name) + " = @p0", cliente.ID));
            foreach (var c in cliente.CuentasSistExterno.Where(x => x.SistemaExterno != null))
                foreach (var l in f.Lineas)
                    l.Properties["Linea.Cliente_" + c.SistemaExterno.Codigo] = c.Cuenta;
        }
    }
}
