using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using NFuseProtocol;
using nfr = NFuseProtocol;
using pn = PNAgentProtocol;
using mc = MachineControlProtocol;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Simple data structure to contain the various types of credentials in a Obrotro protocol
    /// 
    /// This is primarily used to unify the "optional" attributes into one class and convert them into the applicable protocol
    ///     The original credentials types are left in tact for compatibility with config protocol
    ///     This class merely unifies the commonalities of these credentials types (such that this needs only be maintained in one spot)
    /// This class uses the NFuse protocol types by default, because the data contract needs to be referenced somewhere
    ///     The protocol uses the same data contract, so there are not issues about conforming to the XML protocol requirements
    ///     By marshalling to and from the protocol classes, this somewhat resembles an Adaptor Pattern on the outside.
    /// NOTE: This class could be structured to represent each protocol type. 
    ///      It is apparent that the protocol types are generated from 1 xml schema, so one type is enough to reduce the amount of code.
    /// </summary>    
    public class CredentialsAdaptor
    {
        public readonly IFeatureToggleState featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();

        public CredentialsAdaptor()
        {
            IdList = new List<ID>();
        }

        public CredentialsAdaptor(nfr.TCredentials creds) : this()
        {
            AnonymousUser = creds.AnonymousUser;
            Username = creds.UserName;

            if (creds.Domain != null)
            {
                Domain = creds.Domain.Domain;
                DomainType = creds.Domain.type;
            }

            LinkAuthenticated = creds.LinkAuthenticated;

            if (creds.Password != null)
            {
                Password = creds.Password.Password;
                PasswordEncoding = creds.Password.encoding;
            }

            if(creds.ID != null)
            {
                foreach (TID id in creds.ID)
                {
                    IdList.Add(new ID{Type = id.type, Value = id.ID});
                }
            }   
        }

        public CredentialsAdaptor(pn.TCredentials creds) : this()
        {
            AnonymousUser = creds.AnonymousUser;
            Username = creds.UserName;

            if (creds.Domain != null)
            {
                Domain = creds.Domain.Domain;
                DomainType = creds.Domain.type;
            }

            if (creds.Password != null)
            {
                Password = creds.Password.Password;
                PasswordEncoding = creds.Password.encoding;
            }
        }

        public CredentialsAdaptor(mc.TCredentials creds) : this()
        {
            AnonymousUser = creds.AnonymousUser;
            Username = creds.UserName;

            if (creds.Domain != null)
            {
                Domain = creds.Domain.Domain;
                DomainType = creds.Domain.type;
            }

            LinkAuthenticated = creds.LinkAuthenticated;

            if (creds.Password != null)
            {
                Password = creds.Password.Password;
                PasswordEncoding = creds.Password.encoding;
            }

            if (creds.ID != null)
            {
                foreach (MachineControlProtocol.TID id in creds.ID)
                {
                    IdList.Add(new ID { Type = id.type, Value = id.ID });
                }
            }
        }

        public string AnonymousUser { get; set; }
        public string Username { get; set; }
        public string Domain { get; set; }
        public string DomainType { get; set; }
        public string LinkAuthenticated { get; set; }
        public string Password { get; set; }
        public string PasswordEncoding { get; set; }
        public List<ID> IdList { get; private set; }

        public void AddId(string type, string value)
        {
            IdList.Add(new ID { Type = type, Value = value });
        }

        public nfr.TCredentials getNFuseCredentials(string farmScopeGuid)
        {
            var creds = new nfr.TCredentials
            {
                AnonymousUser = this.AnonymousUser
            };

            if (this.Domain != null)
            {
                creds.Domain = new TDomain
                {
                    Domain = this.Domain,
                    type = this.DomainType
                };
            }

            creds.LinkAuthenticated = this.LinkAuthenticated;

            if (this.Password != null)
            {
                creds.Password = new TPassword
                {
                    Password = this.Password,
                    encoding = this.PasswordEncoding
                };
            }

            creds.UserName = this.Username;

            if (IdList.Count > 0)
            {
                TID[] ids = IdList.Select(id => new TID {type = id.Type, ID = id.Value}).ToArray();
                creds.ID = ids;
            }

            if (featureToggleState != null && featureToggleState.IsEnabled("StoreFrontMultiTenantBrokerService")
                && !string.IsNullOrEmpty(farmScopeGuid))
            {
                creds.TenantId = farmScopeGuid;
            }

            return creds;
        }

        public pn.TCredentials getPNAgentCredentials()
        {
            var creds = new pn.TCredentials
            {
                AnonymousUser = this.AnonymousUser
            };
            if (this.Domain != null)
            {
                creds.Domain = new pn.TDomain
                {
                    Domain = this.Domain,
                    type = this.DomainType
                };
            }

            if (this.Password != null)
            {
                creds.Password = new pn.TPassword
                {
                    Password = this.Password,
                    encoding = this.PasswordEncoding
                };
            }

            creds.UserName = this.Username;
            return creds;
        }

        public mc.TCredentials getMachineControlCredentials(string farmScopeGuid)
        {
            var creds = new mc.TCredentials
            {
                AnonymousUser = this.AnonymousUser
            };

            if (this.Domain != null)
            {
                creds.Domain = new mc.TDomain
                {
                    Domain = this.Domain,
                    type = this.DomainType
                }; 
            }

            creds.LinkAuthenticated = this.LinkAuthenticated; 

            if (this.Password != null)
            {
                creds.Password = new mc.TPassword
                {
                    Password = this.Password,
                    encoding = this.PasswordEncoding
                };
            }

            creds.UserName = this.Username;

            if (IdList.Count > 0)
            {
                mc.TID[] ids = IdList.Select(id => new mc.TID { type = id.Type, ID = id.Value }).ToArray();
                creds.ID = ids;
            }

            if (featureToggleState != null && featureToggleState.IsEnabled("StoreFrontMultiTenantBrokerService")
                && !string.IsNullOrEmpty(farmScopeGuid))
            {
                creds.TenantId = farmScopeGuid;
            }

            return creds;
        }

    }

    public class ID
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
