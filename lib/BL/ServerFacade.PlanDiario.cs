using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        const string PlanCols = "\"VAL_CAT_PLAN_1\", \"VAL_CAT_PLAN_2\", \"VAL_CAT_PLAN_3\", \"VAL_CAT_PLAN_4\", \"VAL_CAT_PLAN_5\"";

        /// <summary>The categories of the daily plan, by their order.</summary>
        public List<PlanVentaDiariaConfig> GetPlanVentaDiarioConfig(QueryHelper qh)
            => Run(qh, q => Store.GetAll<PlanVentaDiariaConfig>(q, true, false, null)).OrderBy(x => x.Orden).ToList();

        /// <summary>
        /// Stores the plan lines; a line replaces the one of the same day, branch and category values.
        /// A branch code that does not name one branch of the session's company (of any, without one) stops the whole batch.
        /// </summary>
        public void SavePlanVentaDiaria(List<ImportPlanDiarioSelectionData> lineas)
        {
            Run(null, q => Store.InTransaction(q, () =>
            {
                var sucursales = Store.Rows(q, "SELECT \"IDSucursal\", \"Codigo\" FROM \"Sucursal\" WHERE NOT \"Borrado\" AND (@p0::bigint IS NULL OR \"IDEmpresa\" = @p0)", EmpresaSesion)
                    .Where(r => r["Codigo"] != null).ToLookup(r => (string)r["Codigo"], r => (long)r["IDSucursal"]);
                foreach (var l in lineas)
                {
                    var ids = sucursales[l.CodigoSucursal ?? ""].ToList();
                    if (ids.Count != 1)
                        throw new BusinessException("No existe la sucursal " + l.CodigoSucursal, ExceptionType.BusinessRulesViolatedException);
                    var idSuc = ids[0];
                    var args = new object[] { l.Fecha.Date, idSuc, l.Importe, l.Cantidad, l.VAL_CAT_PLAN_1, l.VAL_CAT_PLAN_2, l.VAL_CAT_PLAN_3, l.VAL_CAT_PLAN_4, l.VAL_CAT_PLAN_5 };
                    Store.Execute(q, "DELETE FROM \"PlanVentaDiaria\" WHERE \"Fecha\" = @p0 AND \"IDSucursal\" = @p1" +
                        string.Concat(Enumerable.Range(1, 5).Select(i => " AND \"VAL_CAT_PLAN_" + i + "\" IS NOT DISTINCT FROM @p" + (3 + i) + "::text")), args);
                    Store.Execute(q, "INSERT INTO \"PlanVentaDiaria\" (\"Fecha\", \"IDSucursal\", \"Importe\", \"Cantidad\", " + PlanCols +
                        ") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", args);
                }
            }));
        }

        /// <summary>The stored plan lines between the dates, of one branch or of all for null; only the session company's branches (any, without one).</summary>
        public List<ImportPlanDiarioSelectionData> GetPlanesVentaByFilter(DateTime desde, DateTime hasta, EntityID<Sucursal> sucursal)
            => Run(null, q => Store.Rows(q, "SELECT p.*, s.\"Codigo\" FROM \"PlanVentaDiaria\" p JOIN \"Sucursal\" s ON s.\"IDSucursal\" = p.\"IDSucursal\" " +
                    "WHERE p.\"Fecha\" BETWEEN @p0 AND @p1 AND (@p2::bigint IS NULL OR p.\"IDSucursal\" = @p2) AND (@p3::bigint IS NULL OR s.\"IDEmpresa\" = @p3) ORDER BY p.\"Fecha\", s.\"Codigo\"",
                    desde.Date, hasta.Date, sucursal?.ID, EmpresaSesion))
                .Select(r => new ImportPlanDiarioSelectionData
                {
                    ID = (long)r["IDPlanVentaDiaria"], Fecha = (DateTime)r["Fecha"], CodigoSucursal = (string)r["Codigo"],
                    Importe = (decimal)r["Importe"], Cantidad = (decimal)r["Cantidad"],
                    VAL_CAT_PLAN_1 = (string)r["VAL_CAT_PLAN_1"], VAL_CAT_PLAN_2 = (string)r["VAL_CAT_PLAN_2"], VAL_CAT_PLAN_3 = (string)r["VAL_CAT_PLAN_3"],
                    VAL_CAT_PLAN_4 = (string)r["VAL_CAT_PLAN_4"], VAL_CAT_PLAN_5 = (string)r["VAL_CAT_PLAN_5"],
                }).ToList();

        /// <summary>Deletes the plan lines between the dates, of one branch or of all for null; returns how many.</summary>
        public int DeletePlanDiario(DateTime desde, DateTime hasta, EntityID<Sucursal> sucursal)
            => Run(null, q => Store.Execute(q, "DELETE FROM \"PlanVentaDiaria\" WHERE \"Fecha\" BETWEEN @p0 AND @p1 AND (@p2::bigint IS NULL OR \"IDSucursal\" = @p2)",
                desde.Date, hasta.Date, sucursal?.ID));
    }
}
