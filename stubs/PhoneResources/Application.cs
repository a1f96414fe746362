// Stand-in for Silverlight's System.Windows.Application.GetResourceStream and
// System.Windows.Resources.StreamResourceInfo, which exist only on the phone. A resource URI of the
// form "/Assembly;component/Name" gives the named assembly's manifest resource "Name".
using System;
using System.IO;
using System.Reflection;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// The resource as a StreamResourceInfo, or null when the assembly holds no such resource.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string[] parts = uriResource.OriginalString.TrimStart('/').Split(new[] { ";component/" }, 2, StringSplitOptions.None);
            Stream stream = Assembly.Load(new AssemblyName(parts[0])).GetManifestResourceStream(parts[1]);
            return stream == null ? null : new StreamResourceInfo(stream);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
