/*
 * Each property reads, through Get, the Messages text keyed by its own name. A key missing from
 * the resources gives null.
 */
namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string Vale_YaCancelado => Get(nameof(Vale_YaCancelado));
        public static string Vale_NoExiste => Get(nameof(Vale_NoExiste));
        public static string Fidelizacion_PuntosNegativos => Get(nameof(Fidelizacion_PuntosNegativos));
        public static string Fidelizacion_NumeroTarjetaEnUso => Get(nameof(Fidelizacion_NumeroTarjetaEnUso));
    }
}
