using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    // Quality transfers of company SKUs (PasajeCalidad).
    public partial class ServerFacade
    {
        const string TipoPasajeCalidad = "PASAJE_CALIDAD";

        /// <summary>Whether the SKU is a pack (has components).</summary>
        public bool SKUEsTieneComponentes(EntityID<SKUEmpresa> sku, QueryHelper qh = null)
            => Run(qh, q => Store.Scalar(q, "SELECT 1 FROM \"SKUComponente\" WHERE \"IDCompuesto\" = @p0 LIMIT 1", sku.ID) != null);

        /// <summary>The same SKU of the same company product in the given quality, with its bar codes; null when it does not exist.</summary>
        public SKUEmpresa GetOtherCalidadFromSKU(EntityID<SKUEmpresa> sku, EntityID<Calidad> calidad, QueryHelper qh = null)
            => Run(qh, q => Store.GetAll<SKUEmpresa>(q, true, false, null, "(\"IDSKU\", \"IDProductoEmpresa\") = (SELECT \"IDSKU\", \"IDProductoEmpresa\" FROM \"SKUEmpresa\" " +
                "WHERE \"IDSKUEmpresa\" = @p0) AND \"IDCalidad\" IS NOT DISTINCT FROM @p1", sku.ID, calidad?.ID).FirstOrDefault());

        /// <summary>The internal code of the SKU in a quality: the SKU's code followed by the quality's; refused when the quality has no code or the code is in use.</summary>
        public string GenerateCodigoInternoSKU(SKU sku, EntityID<Calidad> calidad, QueryHelper qh = null)
            => Run(qh, q =>
            {
                var cal = GetEmptyObjectByID<Calidad>(calidad.ID, q);
                if (string.IsNullOrWhiteSpace(cal?.Codigo)) throw new BusinessException(string.Format(Messages.PasajeCalidad_CalidadSinCodigo, cal?.Nombre));
                var codigo = sku.Codigo + cal.Codigo;
                CheckCodigoLibre(q, codigo);
                return codigo;
            });

        void CheckCodigoLibre(QueryHelper q, string codigo)
        {
            if (string.IsNullOrWhiteSpace(codigo)) throw new BusinessException(Messages.PasajeCalidad_SinCodigo);
            if (Store.Scalar(q, "SELECT 1 FROM \"CodigoBarra\" WHERE \"CodigoBarras\" = @p0 LIMIT 1", codigo) != null)
                throw new BusinessException(string.Format(Messages.PasajeCalidad_CodigoEnUso, codigo));
        }

        // The company SKU of the same SKU and product in the quality, with the internal code given.
        SKUEmpresa NuevaVariante(QueryHelper q, SKUEmpresa origen, long idCalidad, string codigo)
        {
            CheckCodigoLibre(q, codigo);
            var n = new SKUEmpresa { IDProductoEmpresa = origen.IDProductoEmpresa, IDSKU = origen.IDSKU, IDCalidad = idCalidad, EsSaldo = origen.EsSaldo, ContabilizaStock = origen.ContabilizaStock };
            n.CodigosBarras.Add(new CodigoBarra { CodigoBarras = codigo, EsInterno = true });
            Store.Save(q, n);
            return n;
        }

        /// <summary>
        /// Creates the SKU (or, with no SKU, every SKU of the company product) in the quality where it is missing,
        /// each with its generated internal code; false when all already existed.
        /// </summary>
        public bool CrearNuevaCalidad(EntityID<SKUEmpresa> sku, EntityID<ProductoEmpresa> producto, EntityID<Calidad> calidad, QueryHelper qh = null)
        {
            if (calidad == null || sku == null && producto == null) throw new BusinessException(Messages.Validation_Empty);
            bool creado = false;
            Run(qh, q => Store.InTransaction(q, () =>
            {
                var inc = new Expression<Func<SKUEmpresa, object>>[] { x => x.SKU };
                var origen = sku != null
                    ? Store.GetAll<SKUEmpresa>(q, false, false, inc, "\"IDSKUEmpresa\" = @p0", sku.ID)
                    : Store.GetAll<SKUEmpresa>(q, false, false, inc, "\"IDProductoEmpresa\" = @p0", producto.ID);
                foreach (var o in origen.GroupBy(x => x.IDSKU).Select(g => g.First()))
                    if (GetOtherCalidadFromSKU(o.GetEntityID(), calidad, q) == null)
                    {
                        NuevaVariante(q, o, calidad.ID, GenerateCodigoInternoSKU(o.SKU, calidad, q));
                        creado = true;
                    }
            }));
            return creado;
        }

        /// <summary>
        /// Moves the units of the SKU at the location to the same SKU in the other quality (created with codigoNuevo
        /// when missing), and records the transfer with its defects.
        /// </summary>
        public void GenerarPasajeDeCalidad(EntityID<SKUEmpresa> sku, EntityID<Calidad> calidadHacia, int cantidad, List<long> fallas,
            EntityID<DepositoUbicacion> ubicacion, string codigoNuevo, QueryHelper qh = null)
        {
            if (cantidad <= 0) throw new BusinessException(Messages.PasajeCalidad_CantidadInvalida);
            if (sku == null || calidadHacia == null || ubicacion == null) throw new BusinessException(Messages.Validation_Empty);
            Run(qh, q => Store.InTransaction(q, () =>
            {
                var origen = GetEmptyObjectByID<SKUEmpresa>(sku.ID, q);
                if (origen.IDCalidad == calidadHacia.ID) throw new BusinessException(Messages.PasajeCalidad_MismaCalidad);
                var destino = GetOtherCalidadFromSKU(sku, calidadHacia, q) ?? NuevaVariante(q, origen, calidadHacia.ID, codigoNuevo);
                var tipo = Store.GetAll<TipoMovimientoStock>(q, false, false, null, "\"Codigo\" = @p0", TipoPasajeCalidad).FirstOrDefault()
                    ?? throw new BusinessException(string.Format(Messages.PasajeCalidad_SinTipoMovimiento, TipoPasajeCalidad));
                var fecha = DateTime.Now;
                InsertMovimiento(q, origen.ID, -cantidad, tipo, ubicacion.ID, null, fecha, null);
                InsertMovimiento(q, destino.ID, cantidad, tipo, ubicacion.ID, null, fecha, null);
                var p = new PasajeCalidadSKU { Fecha = fecha, Cantidad = cantidad, IDSKUEmpresaOrigen = origen.ID, IDSKUEmpresaDestino = destino.ID, IDDepositoUbicacion = ubicacion.ID };
                foreach (var f in (fallas ?? new List<long>()).Distinct()) p.Fallas.Add(GetEmptyObjectByID<FallaMercaderia>(f, q));
                Store.Save(q, p);
            }));
        }

        /// <summary>The company SKU (of the company given, else the session's) with this bar code, within the management units (null = all).</summary>
        public SKUEmpresa GetSKUEmpresaByCodigoBarras(string codigo, EntityID<Empresa> empresa, List<UnidadGestion> unidadesGestion, bool soloActivos, QueryHelper qh = null)
        {
            if (string.IsNullOrWhiteSpace(codigo)) return null;
            return Run(qh, q => Store.GetAll<SKUEmpresa>(q, true, false, new Expression<Func<SKUEmpresa, object>>[] { x => x.SKU.Producto, x => x.SKU.Talle, x => x.Calidad, x => x.ProductoEmpresa },
                "\"IDSKUEmpresa\" IN (SELECT \"IDSKUEmpresa\" FROM \"CodigoBarra\" WHERE \"CodigoBarras\" = @p0) AND (NOT @p3 OR \"Activo\") AND \"IDProductoEmpresa\" IN " +
                "(SELECT pe.\"IDProductoEmpresa\" FROM \"ProductoEmpresa\" pe JOIN \"Producto\" p ON p.\"IDProducto\" = pe.\"IDProducto\" " +
                "WHERE (@p1::bigint IS NULL OR pe.\"IDEmpresa\" = @p1) AND (@p2::bigint[] IS NULL OR p.\"IDUnidadGestion\" = ANY(@p2)))",
                codigo.Trim(), empresa?.ID ?? EmpresaSesion, unidadesGestion?.Select(x => x.ID).ToArray(), soloActivos).FirstOrDefault());
        }
    }
}
