/*
 * Plain holder pairing a certificate thumbprint with its subject name. The constructor only copies
 * both values, and both stay settable afterwards.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models
{
    public class CertDataModel
    {
        public CertDataModel(string thumbPrint, string subjectName)
        {
            Thumbprint = thumbPrint;
            SubjectName = subjectName;
        }

        public string Thumbprint { get; set; }
        public string SubjectName { get; set; }
    }
}
