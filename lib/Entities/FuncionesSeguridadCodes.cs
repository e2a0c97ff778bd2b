namespace IPoint.Entities
{
    /// <summary>Names (Funcion.Nombre) of the security functions the code checks.</summary>
    public static partial class FuncionesSeguridadCodes
    {
        public const string MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE = "MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE";
    }
}
