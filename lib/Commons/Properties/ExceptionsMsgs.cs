/*
 * Exposes business-rule message texts from their own resource set, with each text keyed by its
 * member name.
 */
using System.Resources;

namespace IPoint.Commons.Properties
{
    /// <summary>Texts of rule-break messages (ExceptionsMsgs.resx).</summary>
    public static partial class ExceptionsMsgs
    {
        /// <summary>
        /// The base name must match the embedded resource's full name. If it doesn't, GetString
        /// throws MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("IPoint.Commons.Properties.ExceptionsMsgs", typeof(ExceptionsMsgs).Assembly);
        public static string ConfigPlanesYPromos_NoExistePlanPagosParaCuotas => ResourceManager.GetString(nameof(ConfigPlanesYPromos_NoExistePlanPagosParaCuotas));
    }
}
