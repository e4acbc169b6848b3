using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

public partial class TrialLicense : System.ComponentModel.License
{
    public TrialLicense(int p0) { } // SKEL
    public override string LicenseKey { get { throw new NotImplementedException("SKEL"); } }
    public override void Dispose() { throw new NotImplementedException("SKEL"); }
    public string GetInternalId() { throw new NotImplementedException("SKEL"); }
    public void SetLicenseKey(string p0) { throw new NotImplementedException("SKEL"); }
}
