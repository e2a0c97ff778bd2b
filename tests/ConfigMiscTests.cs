/*
 * Checks that the rate gadget is read for the session company. A facade opened for a company
 * reports that company, and both it and the company-less fixture facade return null when no gadget
 * is set.
 */
using System.Linq;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using Xunit;

namespace BeldeVik.Tests
{
    [Collection("db")]
    public class ConfigMiscTests
    {
        readonly ServerFacade F;
        public ConfigMiscTests(DbFixture fx) { F = fx.Facade; }

        [Fact]
        public void MtoCotizaciones_GadgetOfSessionCompany_NullWhenNoneSetOrMissing()
        {
            var emp = F.GetAllObject<Empresa>().First();
            var fe = new ServerFacade("Admin", StringUtils.EncryptMD5("TEST"), emp, null, false, null);
            Assert.Equal(emp.ID, fe.Empresa.ID);
            Assert.Null(fe.GetGadgetCotizaciones());
            Assert.Null(F.GetGadgetCotizaciones()); // group facade: no company
        }
    }
}
