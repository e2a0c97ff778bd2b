/*
 * Holds a display text paired with a numeric ID.
 */
namespace BeldeVik.Misc
{
    public class ParametroValorEntidad
    {
        public string Text { get; set; }
        public long ID { get; set; }
    }
}
