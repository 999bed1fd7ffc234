// Stand-in for the help desk client's TicketAttachment (KayakoRestApi.Core.Tickets): a file
// attached to a ticket post. Contents are given only when the attachment itself is fetched.
namespace KayakoRestApi.Core.Tickets
{
    public class TicketAttachment
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        public int TicketPostId { get; set; }
        public string FileName { get; set; }
        public byte[] Contents { get; set; }

        internal TicketAttachment Copy(bool withContents)
        {
            var copy = (TicketAttachment)MemberwiseClone();
            if (!withContents)
            {
                copy.Contents = null;
            }
            return copy;
        }
    }
}
