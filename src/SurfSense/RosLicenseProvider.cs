/*
 * Stores this encrypted license provider's licenses in a SurfSense folder under the common
 * application data directory. The license directory, the file path and both InstallLicense
 * overloads resolve to that folder. The type-based install creates the folder before handing off
 * to the base class.
 */
using System;
using Infralution.Licensing;
using System.ComponentModel;
using System.IO;

namespace SurfSense
{
    public class RosLicenseProvider : EncryptedLicenseProvider
    {
        public override EncryptedLicense InstallLicense(string licenseFile, string licenseKey)
        {
            string s = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            s = s + @"\SurfSense";

            // A relative name such as X.lic becomes <CommonApplicationData>\SurfSense\X.lic, while
            // Path.Combine returns a rooted licenseFile unchanged.
            licenseFile = Path.Combine(s, licenseFile);
            return base.InstallLicense(licenseFile, licenseKey);
        }

        protected override string GetLicenseDirectory(LicenseContext context, Type type)
        {
            string s = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            s = s + @"\SurfSense";
            return s;
        }

        public override EncryptedLicense InstallLicense(Type type, string licenseKey)
        {
            string s = GetLicenseDirectory(LicenseManager.CurrentContext, type);
            Directory.CreateDirectory(s);
            return base.InstallLicense(type, licenseKey);
        }

        protected override string GetLicenseFilePath(LicenseContext context, Type type)
        {
            string licenseDirectory = GetLicenseDirectory(context, type);
            // The type is not used here, so every licensed type resolves to the same SS.lic file.
            return licenseDirectory + @"\SS.lic";     
        }
    }
}
