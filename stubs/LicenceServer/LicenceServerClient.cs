// Stand-in for the licence server's client: the server can't be had, so every licence is refused.
namespace LicenceServer
{
    public static class LicenceServerClient
    {
        public static bool IsLicenceValid(string producto, string maquina) => false;
    }
}
