// Stand-in for Aspose.Email's MAPI message: one e-mail as the stand-in personal storage keeps it
// (see PersonalStorage). Only the members the program reads.
using System;

namespace Aspose.Email.Mapi
{
    public class MapiMessage
    {
        public string Subject { get; set; }
        public string SenderEmailAddress { get; set; }
        /// <summary>
        /// The To recipients' addresses, separated by semicolons.
        /// </summary>
        public string DisplayTo { get; set; }
        public string DisplayName { get; set; }
        public DateTime DeliveryTime { get; set; }
    }
}
