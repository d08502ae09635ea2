// Stand-in for Silverlight's System.Windows.Deployment: the parts of the installed application.
// Here they are the assembly files in the application's folder (satellite resource assemblies
// included), named by their paths relative to it.
#if WINDOWS
using System.Collections.Generic;
using System.IO;

namespace System.Windows
{
    public class AssemblyPart
    {
        public string Source { get; set; }
    }

    public class Deployment
    {
        static readonly Deployment current = new Deployment();

        public static Deployment Current { get { return current; } }

        public IList<AssemblyPart> Parts
        {
            get
            {
                List<AssemblyPart> parts = new List<AssemblyPart>();
                string root = AppContext.BaseDirectory;
                foreach (string file in Directory.GetFiles(root, "*.dll", SearchOption.AllDirectories))
                {
                    parts.Add(new AssemblyPart { Source = Path.GetRelativePath(root, file).Replace('\\', '/') });
                }
                return parts;
            }
        }
    }
}
#endif
