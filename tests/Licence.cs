using System;
using System.Reflection;
using System.Threading;
using EldaLix.Forms;

namespace EldaLix.Tests
{
    /// <summary>
    /// Begins tests behind the licence check: a trial licence is put in the provider's cache for
    /// the body only, which runs on an STA thread as WinForms and the clipboard need.
    /// </summary>
    internal static class Licence
    {
        internal static readonly FieldInfo CachedLicence = typeof(VectorControl).Assembly
            .GetType("Licensing.TrialLicenseProvider", true)
            .GetField("currentLicense", BindingFlags.NonPublic | BindingFlags.Static);

        internal static void BehindLicence(Action body)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    CachedLicence.SetValue(null, new TrialLicense(30));
                    body();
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
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }
    }
}
