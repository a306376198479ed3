// Stand-in for Aspose.Email's licence class (the real library needs a paid licence and is not used
// here). The stand-in has no evaluation limits, so there is nothing to unlock: any stream, null
// included, is accepted.
using System.IO;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }
}
