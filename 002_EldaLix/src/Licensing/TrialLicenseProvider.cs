/*
 * Grants a TrialLicense in either of two cases: a registered value in the current user's registry
 * matches its decrypted activation value, or a trial window computed from encrypted install and
 * last-run dates still has days left. GetLicense caches the first license it creates in a static
 * field, so later calls in the process skip the registry entirely. The nested LicenseCipher reuses
 * CipherBase's DES routines and switches Salt before each call, so each stored value can only be
 * read with the salt it was written under. Dates are stored as yyyyMMdd strings, encrypted to hex.
 */
namespace Licensing
{
    using Microsoft.Win32;
    using App.Encryption;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.CompilerServices;

    internal class TrialLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Shared by all instances. Once set, it is returned for every later request, and nothing
        /// here ever clears it.
        /// </summary>
        private static TrialLicense currentLicense;
        private string trialKeyPath;
        /// <summary>
        /// LicenseKeyPath and ActivationKeyPath are read from the same string-table index as
        /// trialKeyPath, so the registration values and the trial dates share one subkey.
        /// </summary>
        internal static readonly string LicenseKeyPath;
        internal static readonly string ActivationKeyPath;
        private string spareValueName;
        private string installDateValueName;
        private string lastRunValueName;
        internal static readonly string LicenseValueName;
        internal static readonly string ActivationValueName;
        private byte[] keyBytes;
        internal static readonly byte[] SaltBytes;
        internal static readonly string ReservedLabel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TrialLicenseProvider()
        {
            this.trialKeyPath = Resources2.StringTable.GetLiteral(8210);
            this.spareValueName = Resources2.StringTable.GetLiteral(8280);
            this.installDateValueName = Resources2.StringTable.GetLiteral(8300);
            this.lastRunValueName = Resources2.StringTable.GetLiteral(8322);
            this.keyBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (currentLicense != null)
            {
                return currentLicense;
            }
            // Any registry or decryption error during the registration check leaves flag false,
            // and the code falls through to the trial check.
            bool flag = false;
            try
            {
                flag = this.IsLicenseRegistered();
            }
            catch
            {
            }
            try
            {
                if (!flag)
                {
                    // Zero or a negative count leaves currentLicense null, which leads to the
                    // LicenseException below.
                    int num = this.GetRemainingTrialDays();
                    if (num > 0)
                    {
                        currentLicense = new TrialLicense(num);
                        // Recording today's date on each granted trial run moves the last-run mark
                        // forward, and GetRemainingTrialDays compares against that mark to detect
                        // a clock set back.
                        this.SaveLastRunDate();
                    }
                }
                else
                {
                    // A registered user gets the same TrialLicense type, built with a fixed count
                    // instead of a computed one.
                    currentLicense = new TrialLicense(130);
                }
            }
            catch
            {
            }
            if (currentLicense != null)
            {
                // The key is set only when the license is first created, because later calls
                // return at the cache check.
                currentLicense.SetLicenseKey(Resources2.StringTable.GetLiteral(8342));
                return currentLicense;
            }
            // Failure always throws, whatever allowExceptions says.
            throw new LicenseException(type, instance, Resources2.StringTable.GetLiteral(8436));
        }

        /// <summary>
        /// A missing subkey or value makes OpenSubKey or GetValue return null, and the unchecked
        /// use then throws instead of returning false; GetLicense catches that and treats it as
        /// unregistered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool IsLicenseRegistered()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseKeyPath);
            RegistryKey key2 = Registry.CurrentUser.OpenSubKey(ActivationKeyPath);
            string str = key.GetValue(LicenseValueName).ToString();
            string str2 = key2.GetValue(ActivationValueName).ToString();
            if ((str.Length > 0) && (str2.Length > 0))
            {
                LicenseCipher cipher = new LicenseCipher();
                // The activation value is hex DES ciphertext under the empty-salt key;
                // registration holds only when it decrypts to exactly the license value.
                str2 = cipher.DecryptWithEmptySalt(str2);
                return (str == str2);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int GetRemainingTrialDays()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(this.trialKeyPath);
                string str = key.GetValue(this.installDateValueName).ToString();
                string str2 = key.GetValue(this.lastRunValueName).ToString();
                DateTime now = DateTime.Now;
                LicenseCipher cipher = new LicenseCipher();
                // The install date and the last-run date use different salts, so each must have
                // been written by its matching encrypt method.
                str = cipher.DecryptInstallDate(str);
                str2 = cipher.DecryptLastRunDate(str2);
                IFormatProvider provider = CultureInfo.CurrentCulture;
                // ParseExact needs exactly a four-digit year, two-digit month and two-digit day,
                // with no separators.
                now = DateTime.ParseExact(str, "yyyyMMdd", provider);
                DateTime time2 = DateTime.ParseExact(str2, "yyyyMMdd", provider);
                DateTime time3 = DateTime.Now;
                // A current time earlier than the saved last-run date means the clock was set
                // back, and the trial ends at once with 0.
                if (time3 < time2)
                {
                    return 0;
                }
                // Days counts whole days since midnight of the install date, e.g. 5 days and 3
                // hours later gives 5, leaving 15; from day 20 on the result is zero or negative.
                TimeSpan span = time3 - now;
                int num = span.Days;
                return (20 - num);
            }
            catch (Exception)
            {
            }
            // A missing key or value, or a decryption or parse failure, also yields 0 and ends the
            // trial.
            return 0;
        }

        /// <summary>
        /// Stores both strings exactly as given, without encrypting them, so IsLicenseRegistered
        /// accepts them only if str2 is already encrypted with the empty salt and decrypts to str1;
        /// write errors are swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SaveLicenseKeys(string str1, string str2)
        {
            string name = LicenseKeyPath;
            string str4 = ActivationKeyPath;
            string valueName = LicenseValueName;
            string str6 = ActivationValueName;
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(name);
                RegistryKey key2 = Registry.CurrentUser.CreateSubKey(str4);
                key.SetValue(valueName, str1);
                key2.SetValue(str6, str2);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveLastRunDate()
        {
            try
            {
                DateTime now = DateTime.Now;
                RegistryKey key = Registry.CurrentUser.CreateSubKey(this.trialKeyPath);
                // Zero-pads month and day to two digits, e.g. month 3 and day 7 become "03" and
                // "07", to match the yyyyMMdd format that ParseExact expects.
                string str = now.Year.ToString();
                if (now.Month < 10)
                {
                    str = str + "0" + now.Month.ToString();
                }
                else
                {
                    str = str + now.Month.ToString();
                }
                if (now.Day < 10)
                {
                    str = str + "0" + now.Day.ToString();
                }
                else
                {
                    str = str + now.Day.ToString();
                }
                LicenseCipher cipher = new LicenseCipher();
                // Only the last-run value is written here; GetRemainingTrialDays also needs the
                // install-date value and returns 0 without it.
                key.SetValue(this.lastRunValueName, cipher.EncryptLastRunDate(str));
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TrialLicenseProvider()
        {
            LicenseKeyPath = Resources2.StringTable.GetLiteral(8210);
            ActivationKeyPath = Resources2.StringTable.GetLiteral(8210);
            LicenseValueName = Resources2.StringTable.GetLiteral(8628);
            ActivationValueName = Resources2.StringTable.GetLiteral(8648);
            SaltBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            ReservedLabel = Resources2.StringTable.GetLiteral(8658);
        }

        /// <summary>
        /// Holds three salts and sets CipherBase.Salt to the matching one before every encrypt or
        /// decrypt, so the order of calls on one instance does not matter.
        /// </summary>
        private class LicenseCipher : CipherBase
        {
            private string emptySalt;
            private string installDateSalt;
            private string lastRunSalt;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal LicenseCipher()
            {
                this.emptySalt = string.Empty;
                this.installDateSalt = Resources2.StringTable.GetLiteral(8746);
                this.lastRunSalt = Resources2.StringTable.GetLiteral(8836);
                // Replaces the Salt that CipherBase's constructor set, since that constructor runs
                // first.
                base.Salt = this.emptySalt;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string DecryptWithEmptySalt(string text)
            {
                base.Salt = this.emptySalt;
                return base.Decrypt(text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string DecryptInstallDate(string text)
            {
                base.Salt = this.installDateSalt;
                return base.Decrypt(text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string DecryptLastRunDate(string text)
            {
                base.Salt = this.lastRunSalt;
                return base.Decrypt(text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string EncryptLastRunDate(string text)
            {
                base.Salt = this.lastRunSalt;
                return base.Encrypt(text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string EncryptInstallDate(string text)
            {
                base.Salt = this.installDateSalt;
                return base.Encrypt(text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal string EncryptWithEmptySalt(string text)
            {
                base.Salt = this.emptySalt;
                return base.Encrypt(text);
            }
        }
    }
}
