using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    /// <summary>Search of the company products (the session company's, else all) by code and name, within a management unit when one is set.</summary>
    public class ProductoEmpresaSelection : SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>
    {
        readonly TextEdit _codigo, _nombre;
        UnidadGestion _unidadGestion;

        protected ProductoEmpresaSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            Content = SelectionLayout.Create(out _codigo, out _nombre);
            Titulo = ResourceHelper.GetEntytyDisplayName(nameof(ProductoEmpresa));
        }

        /// <summary>Limits the search to the products of the unit (null: of every unit).</summary>
        public void SetUnidadGestion(UnidadGestion unidadGestion) => _unidadGestion = unidadGestion;

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            var filter = new ProductoFilterParam { UnidadGestion = _unidadGestion };
            var unidades = PrincipalBase.SKUFilterUnidadesGestionAll;
            return Facade.GetProductosEmpresaByFilter(filter, _unidadGestion != null || unidades.Count == 0 ? null : unidades, _QueryHelper)
                .Where(x => SelectionLayout.Matches(x.CodigoInterno, _codigo.Text) && SelectionLayout.Matches(x.Nombre, _nombre.Text))
                .Cast<EntitySelectionData>().ToList();
        }

        /// <summary>The search row of a company product loaded with its product.</summary>
        public static ProductoEmpresaSelectionData CreateSelectionData(ProductoEmpresa pe, IIPointApp app)
        {
            Producto p = pe.Producto;
            return new ProductoEmpresaSelectionData
            {
                ID = pe.ID, IDProducto = p?.ID ?? pe.IDProducto ?? 0, UnidadGestion = p?.UnidadGestion, CodigoInterno = p?.CodigoInterno, Nombre = p?.Nombre,
                Descripcion = p?.Descripcion, TipoProducto = p?.TipoProducto?.Nombre, Temporada = p?.Temporada?.Nombre, tTemporalidad = p?.tTemporalidad,
                HabilitadoVenta = pe.HabilitadoVenta, Activo = pe.Activo, Empresa = pe.Empresa?.Nombre ?? app?.SessionManager?.Empresa?.Nombre, IDEmpresa = pe.IDEmpresa,
                ALiquidar = pe.ALiquidar, SaldoANivelProducto = pe.SaldoNivelProducto, TemporadaNivelProducto = p?.TemporadaANivelProducto ?? false, TagOn = pe.TagOn,
                IDImagen = p?.IDImagenPrincipal, ALiquidarOriginal = pe.ALiquidar,
                // As a new search: saldo when any of its SKUs is.
                EsSaldo = pe.SKUsEmpresa.Any(x => x.EsSaldo), EsSaldoOriginal = pe.SKUsEmpresa.Any(x => x.EsSaldo)
            };
        }
    }
}
