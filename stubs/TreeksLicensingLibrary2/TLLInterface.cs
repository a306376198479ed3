// Stand-in for the TreeksLicensingLibrary2 licensing library, which cannot be had here. It stands
// for a licence server: it never grants a licence, so MyLicense stays null and every online or
// offline activation is refused. It computes this machine's hardware ID, and has no registration
// form of its own.
using System;
using System.Security.Cryptography;
using System.Text;
using TreeksLicensingLibrary2.License2;

namespace TreeksLicensingLibrary2.EasyIntegration
{
    public class TLLInterface
    {
        public TLLInterface()
        {
        }

        public TLLInterface(string initChunk, string privateKey, bool option)
        {
        }

        /// <summary>
        /// The stored licence; the stand-in never has one.
        /// </summary>
        public TLLLicense MyLicense { get; }

        public string HardwareID
        {
            get
            {
                var machine = $"{Environment.MachineName}|{Environment.OSVersion}|{Environment.ProcessorCount}";
                var hex = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machine)));
                return string.Join("-", hex[..4], hex[4..8], hex[8..12], hex[12..16]);
            }
        }

        /// <summary>
        /// Always refused: there is no licence server here.
        /// </summary>
        public bool ActivateOnline(string serialNumber) => false;

        /// <summary>
        /// Always refused: the stand-in accepts no licence file.
        /// </summary>
        public bool ActivateOffline(string licenseFilePath) => false;

        public void GUI_OpenRegistrationForm(bool modal)
        {
        }
    }
}
