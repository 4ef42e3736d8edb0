/*
 * Person name, type and addresses; identityDeedHistoryList is an object list that the constructors
 * shown never assign, so it stays null.
 */
using System.Collections.Generic;

namespace SelfService.Models
{
    public class IXRIDEXPersonHistory
    {
        public string lastName { get; set; }
        public string firstName { get; set; }
        public int? personType { get; set; }
        public List<object> identityDeedHistoryList { get; set; }
        public List<IXRIDEXAddressHistoryList> addressHistoryList { get; set; }
    }
}
