using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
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
        private static readonly FieldInfo CachedLicence =
            typeof(TrialLicenseProvider).GetField("currentLicense", BindingFlags.NonPublic | BindingFlags.Static);

        [Fact]
        public void ProviderRefusesWithoutALicence()
        {
            CachedLicence.SetValue(null, null);
            TrialLicenseProvider provider = new TrialLicenseProvider();
            Assert.Throws<LicenseException>(() => provider.GetLicense(LicenseManager.CurrentContext, typeof(VectorControl), null, true));
        }

        [Fact]
        public void ControlMadeWithTheCachedLicenceReportsItsId()
        {
            TrialLicense licence = new TrialLicense(12);
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    CachedLicence.SetValue(null, licence);
                    using (VectorControl control = new VectorControl())
                    {
                        Assert.Equal(licence.GetInternalId(), control.GetLicenseMessage());
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
                finally
                {
                    CachedLicence.SetValue(null, null);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(failure);
        }
    }
}
