namespace IPoint.Common.BL.Model
{
    /// <summary>A function that the signed-in user's roles grant.</summary>
    public class PermisoFuncionUsuario
    {
        public long IDFuncion { get; set; }
        public string NombreFuncion { get; set; }
    }
}
