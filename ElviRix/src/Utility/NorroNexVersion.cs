/*
 * Returns the executing assembly's version by cutting the text between "Version=" and the next
 * comma out of the assembly's full name.
 */
using System;
using System.Reflection;
using NorroNex = ElviRix.Features;

namespace ElviRix.Utility
{
    public class NorroNexVersion
    {
        #region Methods (1) 

        // Public Methods (1) 

        public static string GetVersion()
        {
            string strFullName = Assembly.GetExecutingAssembly().FullName;
            int posVersion = strFullName.IndexOf("Version=");
            int strDelimeter = strFullName.IndexOf(",", posVersion);

            string strVersion = strFullName.Substring(posVersion + 8, strDelimeter - posVersion - 8);

            return strVersion;
        }

        #endregion Methods 
    }
}
