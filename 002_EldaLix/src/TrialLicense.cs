using System.ComponentModel;
using System.Globalization;

/// <summary>
/// Licence granted by the licence providers. It holds the number of days it was made with (the
/// remaining trial days, or the fixed count of a registered licence) and the licence key the
/// provider sets after creating it.
/// </summary>
internal class TrialLicense : License
{
    private readonly int remainingDays;
    private string licenseKey;

    /// <summary>
    /// Makes a licence for the given number of days. The key stays empty until the provider sets
    /// it.
    /// </summary>
    public TrialLicense(int days)
    {
        this.remainingDays = days;
        this.licenseKey = string.Empty;
    }

    /// <summary>
    /// The key set by <see cref="SetLicenseKey"/>; empty before that.
    /// </summary>
    public override string LicenseKey
    {
        get
        {
            return this.licenseKey;
        }
    }

    /// <summary>
    /// Holds no resources. The provider keeps one licence for every control it validates, so a
    /// control that disposes its licence must leave the key and the days intact for the others.
    /// </summary>
    public override void Dispose()
    {
    }

    /// <summary>
    /// Sets the key this licence reports. A null key is kept as an empty one.
    /// </summary>
    internal void SetLicenseKey(string key)
    {
        this.licenseKey = key ?? string.Empty;
    }

    /// <summary>
    /// Identifies the licence by its key and its day count, as "key-days" with the days written
    /// with at least three digits; for example key "K1" with 20 days gives "K1-020".
    /// </summary>
    internal string GetInternalId()
    {
        return this.licenseKey + "-" + this.remainingDays.ToString("D3", CultureInfo.InvariantCulture);
    }
}
