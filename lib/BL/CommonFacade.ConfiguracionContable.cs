using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The company the facade works on, where it has one.</summary>
        protected virtual long? IDEmpresaActual => null;

        /// <summary>
        /// Saves the company's accounting configuration in one transaction: the header (a new one is
        /// tied to the session's company), the added, changed and deleted rows of each list, and the
        /// branches' accounting numbers.
        /// </summary>
        public void SaveConfiguracionContable(ConfiguracionContableEmpresa configuracion, List<ConfiguracionContableUnidadGestion> unidadesGestion,
            List<ImpuestoEmpresa> impuestos, List<ConfiguracionContableTarjetaCredito> tarjetas, List<TipoMovimientoCajaEmpresa> movimientosCaja,
            List<TipoMedioPagoEmpresa> mediosPago, List<ConfiguracionContableVale> vales, List<ConfContableEmpresaGen> cuentasGenerales,
            List<Sucursal> sucursales, QueryHelper qh = null)
        {
            Run(qh, q => Store.InTransaction(q, () =>
            {
                bool nueva = configuracion.ID == 0;
                SaveObject(configuracion, q);
                if (nueva && IDEmpresaActual.HasValue)
                    Store.Execute(q, "UPDATE \"Empresa\" SET \"IDConfiguracionContable\" = @p0 WHERE \"IDEmpresa\" = @p1", configuracion.ID, IDEmpresaActual.Value);
                var filas = new IEnumerable<EntityBase>[] { unidadesGestion, impuestos, tarjetas, movimientosCaja, mediosPago, vales, cuentasGenerales, sucursales };
                foreach (var e in filas.Where(x => x != null).SelectMany(x => x))
                    if (e.ID == 0 || e.ChangeTracker.State != ObjectState.Unchanged) SaveObject(e, q);
            }));
        }
    }
}
