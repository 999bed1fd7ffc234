// Stand-in for the help desk client's UserData (KayakoRestApi.Core.Users): the help desk user of a
// device, the department its tickets go to and the ticket types it may open.
using System.Collections.Generic;
using KayakoRestApi.Core.Tickets;

namespace KayakoRestApi.Core.Users
{
    public class UserData
    {
        public int UserId { get; set; }
        public int DepartmentId { get; set; }
        public List<TicketType> TicketTypes { get; set; }
    }
}
