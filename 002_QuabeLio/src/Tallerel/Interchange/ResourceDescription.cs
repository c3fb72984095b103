using System;

namespace Tallerel.Interchange
{
    /// <summary>A room or other resource of the booking server; ExchangeAddress (SMTP) and ExchangeDistinguishedName name its Exchange mailbox, if it has one.</summary>
    public class ResourceDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Available { get; set; }
        public string Location { get; set; }
        public int LocationId { get; set; }
        public string Category { get; set; }
        public int Capacity { get; set; }
        public string ImageName { get; set; }
        public string ExchangeAddress { get; set; }
        public string ExchangeDistinguishedName { get; set; }

        /// <summary>Set by the client for the server's room list, as opposed to its other-resource list.</summary>
        public bool IsRoom { get; set; }

        public bool IsExchangeResource { get { return !string.IsNullOrEmpty(ExchangeDistinguishedName); } }

        /// <summary>Whether the address (an Exchange recipient's distinguished name, or SMTP) is this resource's mailbox.</summary>
        public bool HasExchangeAddress(string address)
        {
            return IsExchangeResource && (string.Equals(ExchangeDistinguishedName, address, StringComparison.OrdinalIgnoreCase)
                                          || string.Equals(ExchangeAddress, address, StringComparison.OrdinalIgnoreCase));
        }
    }
}
