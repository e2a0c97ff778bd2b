using System;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>Asks the licence server whether this machine may run the product.</summary>
        public static bool IsLicenceValid(string producto) => LicenceServer.LicenceServerClient.IsLicenceValid(producto, Environment.MachineName);
    }
}
