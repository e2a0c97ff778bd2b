namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        /// <summary>
        /// Each property reads the Messages text whose key is its own name.
        /// </summary>
        public static string MovHold_SinTipoResolucion => Get(nameof(MovHold_SinTipoResolucion));
        public static string MovHold_YaAuditado => Get(nameof(MovHold_YaAuditado));
    }
}
