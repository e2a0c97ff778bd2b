using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public partial class Usuario : EntityBase
    {
        public long IDUsuario { get => ID; set => ID = value; }
        public string NombreUsuario { get; set; }
        /// <summary>The password as the login screen encodes it.</summary>
        public string Clave { get; set; }
        public override string ToString() => NombreUsuario;
    }

    public partial class Empleado : ClienteRetail
    {
        public long NumeroEmpleado { get; set; }
        public bool Borrado { get; set; }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public Usuario User { get => Ref<Usuario>(); set => Ref(value); }
        /// <summary>The document number the employee screen stores; an employee has no stored tax number.</summary>
        public string DocumentoIdentidad => NumeroDocumento;
        public string NumeroRegistroImpositivo => null;
    }

    public partial class TipoEmpleado : NombreEntity { }

    public partial class Area : NombreEntity
    {
        public TrackableCollection<Empleado> Empleados { get; } = new TrackableCollection<Empleado>();
    }

    public partial class Rol : NombreEntity
    {
        public TrackableCollection<Funcion> Funciones { get; } = new TrackableCollection<Funcion>();
    }

    /// <summary>A function of the program that roles grant.</summary>
    public partial class Funcion : NombreEntity
    {
        bool _enRol;
        public string Descripcion { get; set; }
        public FuncionAgrupador FuncionAgrupador { get => Ref<FuncionAgrupador>(); set => Ref(value); }
        public TrackableCollection<Rol> Roles { get; } = new TrackableCollection<Rol>();
        /// <summary>Whether the role being edited holds this function (not stored).</summary>
        public bool EnRol { get => _enRol; set => _enRol = value; }
        public bool MostrarAgrupador => true;
        public string FuncionAgrupadorAplanado => FuncionAgrupador?.Ruta;
        public void RaiseEnRol() => OnPropertyChanged(nameof(EnRol));
    }

    /// <summary>A group of functions; groups nest.</summary>
    public partial class FuncionAgrupador : EntityBase
    {
        bool? _enRol;
        public string Descripcion { get; set; }
        public int Orden { get; set; }
        public FuncionAgrupador Padre { get => Ref<FuncionAgrupador>(); set => Ref(value); }
        /// <summary>Child groups and functions, filled by the facade's tree query.</summary>
        public List<object> Hijos { get; } = new List<object>();
        public bool MostrarAgrupador => Hijos.Count > 0;
        public string Ruta => Padre == null ? Descripcion : Padre.Ruta + " > " + Descripcion;

        /// <summary>True when every function below is in the role, false when none is, else null.</summary>
        public bool? EnRol
        {
            get
            {
                var estados = Hijos.Select(h => h is Funcion f ? f.EnRol : (h as FuncionAgrupador).EnRol).Distinct().ToList();
                return estados.Count == 0 ? _enRol : estados.Count == 1 ? estados[0] : null;
            }
            set => _enRol = value;
        }

        public void RaiseEnRol()
        {
            OnPropertyChanged(nameof(EnRol));
            foreach (var h in Hijos)
                if (h is Funcion f) f.RaiseEnRol(); else (h as FuncionAgrupador).RaiseEnRol();
        }
    }

    /// <summary>A role given to a user on one level (commercial group, company, branch, ...).</summary>
    public partial class PermisoSeguridad : EntityBase
    {
        public Entidad Entidad { get; set; }
        public long IDEntidad { get => Fk() ?? 0; set => Fk(value); }
        public long? IDUsuario { get => Fk(); set => Fk(value); }
        public Rol Rol { get => Ref<Rol>(); set => Ref(value); }
    }
}
