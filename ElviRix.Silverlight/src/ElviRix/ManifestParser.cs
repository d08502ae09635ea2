/*
 * Reads the Source of every AssemblyPart in the current deployment once, when the class is first
 * used, and answers whether a satellite resources assembly for a given culture is deployed. Any
 * exception thrown while reading is swallowed, and whatever was collected before it is still
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace ElviRix
{
    internal class ManifestParser
    {
        /// <summary>
        /// Written only by Parse, which runs from the static constructor, so the list is fixed for
        /// the life of the process.
        /// </summary>
        private static List<string> _AssemblyPart = new List<string>(); 

        static ManifestParser()
        {
            Parse();
        }

        private ManifestParser()
        {
        }

        private static void Parse()
        {
            List<string> assemblyParts = new List<string>();
            try
            {
                var aps = Deployment.Current.Parts;

                foreach (AssemblyPart ap in aps)
                {
                    assemblyParts.Add(ap.Source);
                }

            }
            catch (System.Exception)
            {
            }
            // This runs even after a caught exception, so the sources collected before the failure
            // are kept.
            _AssemblyPart.Clear();
            _AssemblyPart.AddRange(assemblyParts);
        }

        public static bool ContainsResource(CultureInfo cultureInfo)
        {
            // For "fr-FR" this looks for "fr-FR/ElviRix.Silverlight.resources.dll" as a substring
            // of any part source.
            var fileName = string.Format("{0}/ElviRix.Silverlight.resources.dll", cultureInfo.Name);
            // The match is a substring test, so any path prefix in the part source is accepted.
            var s = _AssemblyPart.FirstOrDefault(p => p.Contains(fileName));
            if (s == null)
                return false;
            return true;
        }
    }
}
