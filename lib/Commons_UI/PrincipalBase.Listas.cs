using IPoint.Commons.UI.Controls;
using System.Collections.Generic;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class PrincipalBase
    {
        public static List<ConfiguracionCampoDato> ConfiguracionCamposDato { get; set; } = new List<ConfiguracionCampoDato>();
        public static List<Ciudad> AllDireccionesCiudades { get; set; } = new List<Ciudad>();
        public static List<Localidad> AllDireccionesLocalidades { get; set; } = new List<Localidad>();
        public static List<Pais> AllDireccionesPaises { get; set; } = new List<Pais>();
        public static TipoCliente TipoClienteSeleccionDefaultParam { get; set; }
    }
}
