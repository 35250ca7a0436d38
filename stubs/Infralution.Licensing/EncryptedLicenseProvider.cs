// Stand-in for the commercial Infralution.Licensing library, which no registry serves: only the
// members that RosLicenseProvider overrides and calls. It accepts no key and grants no licence.
using System;
using System.ComponentModel;
using System.IO;

namespace Infralution.Licensing
{
    public class EncryptedLicense : License
    {
        // The stand-in never grants one, so no licence carries a key.
        public override string LicenseKey
        {
            get { return null; }
        }

        public override void Dispose()
        {
        }
    }

    public class EncryptedLicenseProvider : LicenseProvider
    {
        /// <summary>Refuses every key: returns null.</summary>
        public virtual EncryptedLicense InstallLicense(string licenseFile, string licenseKey)
        {
            return null;
        }

        /// <summary>Refuses every key: returns null.</summary>
        public virtual EncryptedLicense InstallLicense(Type type, string licenseKey)
        {
            return InstallLicense(GetLicenseFilePath(LicenseManager.CurrentContext, type), licenseKey);
        }

        protected virtual string GetLicenseDirectory(LicenseContext context, Type type)
        {
            return Path.GetDirectoryName(type.Assembly.Location);
        }

        protected virtual string GetLicenseFilePath(LicenseContext context, Type type)
        {
            return Path.Combine(GetLicenseDirectory(context, type), type.FullName + ".lic");
        }

        /// <summary>No licence is ever valid here.</summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance, "No valid licence is installed for " + type.FullName + ".");
            }
            return null;
        }
    }
}
