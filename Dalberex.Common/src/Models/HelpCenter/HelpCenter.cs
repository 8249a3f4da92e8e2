/*
 * Two request models: a contact message with a category, subject, body and attached image codes
 * (the list starts empty), and a user review whose Rate is carried as text, not a number.
 */
using System.Collections.Generic;

namespace Dalberex.Common.Models.HelpCenter
{
    public class ContactUs
    {
        public string CategoryCode { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HostNumber { get; set; }
        public string UserRole { get; set; }
        public List<string> AttachedImagesCodes { get; set; } = new List<string>();
    }

    public class ReviewUser
    {
        public string RevieweeId { get; set; }
        public string HostNumber { get; set; }
        public string Rate { get; set; }
        public string Review { get; set; }
    }
}
