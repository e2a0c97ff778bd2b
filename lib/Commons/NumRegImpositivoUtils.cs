/*
 * Tax-ID patterns; they carry no ^ or $ anchors, so they also match inside longer text.
 */
namespace IPoint.Commons.Utils
{
    /// <summary>Regular-expression masks of the tax IDs.</summary>
    public static partial class NumRegImpositivoUtils
    {
        public const string RUT_MASK = @"\d{12}";
        public const string CUIT_MASK = @"\d{2}-\d{8}-\d";
        public const string RUT_PY_MASK = @"\d{1,8}-\d";
    }
}
