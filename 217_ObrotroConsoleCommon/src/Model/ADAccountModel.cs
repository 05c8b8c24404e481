namespace Obrotro.Console.Common
{
    /// <summary>
    /// A directory account: its SID, display name and SAM account name.
    /// </summary>
    public class ADAccountModel
    {
        public ADAccountModel(string sid, string name, string samName)
        {
            Sid = sid;
            Name = name;
            SamName = samName;
        }

        public string Sid { get; private set; }

        public string Name { get; private set; }

        public string SamName { get; private set; }

        public string DnsName { get; set; }
    }
}
