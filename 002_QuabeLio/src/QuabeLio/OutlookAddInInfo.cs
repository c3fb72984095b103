/*
 * Holds the add-in's assembly version and the profile user's distinguished name, both fixed at
 * construction.
 */
using System;

namespace QuabeLio
{
    public class OutlookAddInInfo : IAddInInfo
    {
        public OutlookAddInInfo(Version assemblyVersion, string userDistinguishedName)
        {
            AssemblyVersion = assemblyVersion;
            UserDistinguishedName = userDistinguishedName;
        }

        public Version AssemblyVersion { get; private set; }
        public string UserDistinguishedName { get; private set; }
    }
}
