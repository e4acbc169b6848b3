/*
 * Answers every license request with a new trial license built from one fixed argument, ignoring
 * the context, type, instance and exception flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Licensing2
{
	internal class ProductLicenseProvider : LicenseProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return new TrialLicense(130);
		}
	}
}
