// Stand-in for the help desk client's TicketType (KayakoRestApi.Core.Tickets).
namespace KayakoRestApi.Core.Tickets
{
    public class TicketType
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
