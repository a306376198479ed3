// Stand-in for the licence type of the TreeksLicensingLibrary2 licensing library (see
// TLLInterface): the stand-in never creates one.
using System.Collections.Generic;

namespace TreeksLicensingLibrary2.License2
{
    public class TLLLicense
    {
        public bool IsDemo { get; set; }
        public List<string> AllowedFeatures { get; set; } = new();
    }
}
