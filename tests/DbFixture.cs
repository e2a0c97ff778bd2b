using System;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    /// <summary>
    /// Hands the CI database to the program the way the program gets it (the "ConnectionString"
    /// setting) and signs in as the seeded user.
    /// </summary>
    public class DbFixture
    {
        public ServerFacade Facade { get; }

        public DbFixture()
        {
            var cs = Environment.GetEnvironmentVariable("BELDEVIK_CONNECTION");
            if (string.IsNullOrWhiteSpace(cs)) throw new InvalidOperationException("BELDEVIK_CONNECTION is not set (run .ci/run).");
            PropertiesManager.SaveApplicationProperty("ConnectionString", cs);
            Facade = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), null, null, false, null);
        }
    }

    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<DbFixture> { }
}
