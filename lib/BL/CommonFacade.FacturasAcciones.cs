using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using Servicios = FacturacionServicios;

namespace IPoint.Common.BL
{
    // Row actions of the invoice search that read data or call the outside invoicing services.
    public partial class CommonFacade
    {
        /// <summary>Sales channels with this code, or all of them for a null code.</summary>
        public List<CanalVenta> GetCanalVenta(string codigo = null)
            => codigo == null ? GetAllObject<CanalVenta>() : Filter<CanalVenta>(null, true, "\"Codigo\" = @p0", codigo);

        /// <summary>Document types of a kind; FacturaCompraVenta gives invoices and credit and debit notes.</summary>
        public List<TipoDocumento> GetTiposDocumento(TipoDoc tipo, QueryHelper qh = null)
        {
            var tipos = tipo == TipoDoc.FacturaCompraVenta ? new[] { (int)TipoDoc.Factura, (int)TipoDoc.NotaCrédito, (int)TipoDoc.NotaDébito } : new[] { (int)tipo };
            return Filter<TipoDocumento>(qh, true, "\"Tipo\" = ANY(@p0)", tipos).OrderBy(x => x.Nombre).ToList();
        }

        /// <summary>Stored report layouts of the type; with forceDefaulReportIfNotFound and none stored, one plain default layout.</summary>
        public List<IReporteLayout> GetAllReprteLayout(string nombre, TipoReporte? tipo, bool forceDefaulReportIfNotFound = false, QueryHelper qh = null)
        {
            var list = Filter<ReporteLayout>(qh, false, "(@p0::text IS NULL OR \"Nombre\" ILIKE '%' || @p0 || '%') AND (@p1::integer IS NULL OR \"TipoReporte\" = @p1)",
                    string.IsNullOrWhiteSpace(nombre) ? null : nombre.Trim(), tipo.HasValue ? (object)(int)tipo.Value : null)
                .OrderBy(x => x.Nombre).Cast<IReporteLayout>().ToList();
            if (list.Count == 0 && forceDefaulReportIfNotFound) list.Add(new ReporteLayout { Nombre = (tipo ?? TipoReporte.Generico) + " (predeterminado)", TipoReporte = tipo ?? TipoReporte.Generico });
            return list;
        }

        /// <summary>Branches by code start and name part, of the company; soloConPOS keeps those with a point of sale.</summary>
        public List<SucursalSelectionData> GetSucursalesByFilters(string codigo, string nombre, EntityID<Empresa> empresa, bool soloConPOS, QueryHelper qh = null)
        {
            var list = SearchSucursales(codigo, nombre, empresa, null, qh);
            if (!soloConPOS) return list;
            var conPos = new HashSet<long>(GetAllEmptyObject<POS>(qh).Where(x => x.IDSucursal.HasValue).Select(x => x.IDSucursal.Value));
            return list.Where(x => conPos.Contains(x.ID)).ToList();
        }

        /// <summary>The customer's e-mail address; null when it has none.</summary>
        public string GetMailCliente(long idCliente, QueryHelper qh = null)
            => (GetEmptyObjectByID<Cliente>(idCliente, qh) ?? throw new BusinessException("El cliente no existe")).Email;

        /// <summary>Asks the tax authority to reject the invoice's electronic receipt; refused when it cannot be done.</summary>
        public void RechazarEFactura(EntityID<Factura> factura)
        {
            if (GetEmptyObjectByID<Factura>(factura.ID) == null) throw new BusinessException("La factura no existe");
            if (!Servicios.EFacturaAutoridad.RechazarCFE(factura.ID, out var mensaje)) throw new BusinessException(mensaje, ExceptionType.Warning);
        }

        /// <summary>Sends the invoice as an order (pickup or delivery) to the OMS and keeps the order number on the invoice.</summary>
        public void AddFacturaToOMS(EntityID<Factura> factura, string numeroOrden, bool isDelivery, EntityID<Sucursal> sucursalRetiro)
        {
            var f = GetEmptyObjectByID<Factura>(factura.ID) ?? throw new BusinessException("La factura no existe");
            if (!f.IDCliente.HasValue) throw new BusinessException("La factura no tiene un cliente asociado", ExceptionType.ParameterError);
            if (string.IsNullOrWhiteSpace(numeroOrden)) throw new BusinessException("Falta el número de orden", ExceptionType.ParameterError);
            if (!Servicios.OMS.AgregarOrden(factura.ID, numeroOrden, isDelivery, sucursalRetiro.ID, out var mensaje)) throw new BusinessException(mensaje, ExceptionType.Warning);
            UpdateFactura(factura.ID, "Dato5", numeroOrden);
        }

        /// <summary>Reports the invoice to the shopping centre's interface; returns its answer.</summary>
        public string ExecuteAfterFactura(FacturaSelectionData factura, bool reenvio)
        {
            if (!Servicios.InterfazShopping.InformarFactura(factura.ID, reenvio, out var mensaje)) throw new BusinessException(mensaje, ExceptionType.Warning);
            return mensaje;
        }

        /// <summary>Customers whose name contains the text, by name.</summary>
        public List<Cliente> GetClientesByNombre(string texto, QueryHelper qh = null)
            => Filter<Cliente>(qh, true, "\"Nombre\" ILIKE '%' || @p0 || '%'", texto.Trim()).OrderBy(x => x.Nombre).ToList();

        /// <summary>Moves a suspended invoice to another branch and point of sale (null keeps none).</summary>
        public void ReasignarSucursalFacturaSuspendida(EntityID<Factura> factura, EntityID<Sucursal> sucursal, EntityID<POS> pos)
        {
            var f = GetEmptyObjectByID<Factura>(factura.ID) ?? throw new BusinessException("La factura no existe");
            if (!f.Suspendida) throw new BusinessException("La factura debe estar suspendida para re-asignar a otra sucursal");
            if (pos != null && GetEmptyObjectByID<POS>(pos.ID)?.IDSucursal != sucursal.ID) throw new BusinessException("El POS no pertenece a la sucursal");
            Run(null, q => Store.Execute(q, "UPDATE \"Factura\" SET \"IDSucursal\" = @p1, \"IDPOS\" = @p2 WHERE \"IDFactura\" = @p0", factura.ID, sucursal.ID, pos?.ID));
        }
    }
}
