namespace com.obrotro.wing.types
{
  /// <summary>
  /// A ticket a secure ticket authority issued for a service address.
  /// </summary>
  public class ServiceAddressTicket
  {
    public ServiceAddressTicket(string ticket)
    {
      this.Ticket = ticket;
    }

    public string Ticket { get; private set; }
  }
}
