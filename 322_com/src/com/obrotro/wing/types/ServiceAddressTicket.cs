namespace com.obrotro.wing.types
{
  /// <summary>
  /// A ticket a secure ticket authority issued for a service address; the client is given it in
  /// place of the address.
  /// </summary>
  public class ServiceAddressTicket : ServiceAddress
  {
    public ServiceAddressTicket(string ticket) : base(ticket)
    {
      this.Ticket = ticket;
    }

    public string Ticket { get; private set; }
  }
}
