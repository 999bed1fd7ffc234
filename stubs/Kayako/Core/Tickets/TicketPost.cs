// Stand-in for the help desk client's TicketPost (KayakoRestApi.Core.Tickets): one message of a
// ticket, by its user or by the staff (IsAdministrator).
using System;
using System.Collections.Generic;

namespace KayakoRestApi.Core.Tickets
{
    public class TicketPost
    {
        public int Id { get; set; }
        public string Contents { get; set; }
        public bool IsAdministrator { get; set; }
        public DateTime DateTime { get; set; }
        public List<TicketAttachment> Attachments { get; set; }

        public bool HasAttachments
        {
            get { return Attachments != null && Attachments.Count > 0; }
        }

        internal TicketPost Copy()
        {
            var copy = (TicketPost)MemberwiseClone();
            if (Attachments != null)
            {
                copy.Attachments = Attachments.ConvertAll(a => a.Copy(false));
            }
            return copy;
        }
    }
}
