using System.ComponentModel;
using EldaLix.Forms;
using Licensing;
using Xunit;

namespace EldaLix.Tests
{
    /// <summary>
    /// The licence check: refused without a licence, passed with the provider's cached licence.
    /// </summary>
    [Collection("Licence")]
    public class LicenceTests
    {
        [Fact]
        public void ProviderRefusesWithoutALicence()
        {
            Licence.CachedLicence.SetValue(null, null);
            TrialLicenseProvider provider = new TrialLicenseProvider();
            Assert.Throws<LicenseException>(() => provider.GetLicense(LicenseManager.CurrentContext, typeof(VectorControl), null, true));
        }

        [Fact]
        public void ControlMadeWithTheCachedLicenceReportsItsId()
        {
            Licence.BehindLicence(() =>
            {
                TrialLicense licence = (TrialLicense)Licence.CachedLicence.GetValue(null);
                using (VectorControl control = new VectorControl())
                {
                    Assert.Equal(licence.GetInternalId(), control.GetLicenseMessage());
                }
            });
        }
    }
}
