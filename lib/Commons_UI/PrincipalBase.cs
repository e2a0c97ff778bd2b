/*
 * Static properties of the main window's base class hold reference lists and default flags that
 * every screen of the process shares. Each list starts empty, so code that reads one before it is
 * filled sees no items rather than null. SKUEmpresaHelper reads AllTemporadas,
 * SKUFilterUnidadesGestionAll and AllCategoriasProducto in its constructor, so these lists must be
 * filled before such a helper is built. Later changes to them do not reach helpers that already
 * exist.
 */
using System.Collections.Generic;
using System.Windows;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>Base of the main window; holds the lists and settings that the screens read, loaded at start.</summary>
    public abstract partial class PrincipalBase : Window
    {
        /// <summary>
        /// SKUEmpresaHelper turns this list into an ID dictionary to look up management-unit names;
        /// if two units share an ID, the first one is kept.
        /// </summary>
        public static List<UnidadGestion> SKUFilterUnidadesGestionAll { get; set; } = new List<UnidadGestion>();
        public static List<UnidadGestion> SKUFilterUnidadesGestionHabilitadas { get; set; } = new List<UnidadGestion>();
        /// <summary>Every management unit with its category structures and their values.</summary>
        public static List<UnidadGestion> SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias { get; set; } = new List<UnidadGestion>();
        public static List<Calidad> SKUFilterCalidadesHabilitadas { get; set; } = new List<Calidad>();
        public static List<CategoriaProducto> AllCategoriasProducto { get; set; } = new List<CategoriaProducto>();
        public static List<Talle> AllTalles { get; set; } = new List<Talle>();
        public static List<Temporada> AllTemporadas { get; set; } = new List<Temporada>();
        public static List<TipoProducto> AllTipoProductos { get; set; } = new List<TipoProducto>();

        public static bool SKUFilterShowImagesByDefaultParam { get; set; }
        public static bool SKUFilterIncludeCategoriasByDefaultParam { get; set; }
        public static bool SKUFilterIncludePreciosByDefaultParam { get; set; }
        public static bool SKUFilterIncludeStockByDefaultParam { get; set; }
        public static bool ModuloPromocionesEnable { get; set; }
        public static string CompanySupportMail { get; set; }
    }
}
