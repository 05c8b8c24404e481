/*
 * Reads Manifest.xml and looks only at the root's direct children. A ScoutUser value is added as a
 * user, and a Product value is stored on the context, so the last one wins. Computer elements that
 * have attributes go to extractComputer, which splits a dotted Name into a host and domain parts.
 * Load errors are not caught here and reach the caller of Extract.
 */
using ScoutUtil.Utils.Common;
using System.Linq;
using System.Xml.Linq;
using ScoutUtil.Utils.DataMasking;

namespace ScoutUtil.Utils.DataMasking.Extractors
{
  public  class XmlExtractor : ExtractorBase
  {
    public XmlExtractor()
      : base()
    {
      supportedFileNames.Add("Manifest.xml");
    }

    protected override void extract(string fileName, string file, DataContext context)
    {
      ExtractManifest(file, context);
    }

    public static void ExtractManifest(string sourceFile, DataContext context)
    {
      XElement x = XElement.Load(sourceFile);

      foreach (XElement el in x.Elements().Select(el => el))
      {
        if (el.Name == "ScoutUser")
        {
          string managerToExtract = el.Value;
          context.AddUser(managerToExtract, true);
        }
        else if (el.Name == "Computer" && el.HasAttributes)
        {
          extractComputer(el, context);
        }

        if (el.Name == "Product")
        {
          context.Product = el.Value;
        }
      }
    }

    private static void extractComputer(XElement computerElemtent, DataContext context)
    {
      foreach (XAttribute t in computerElemtent.Attributes())
      {
        if (t.Name == "Name")
        {
          // Split domain with full name
          string[] fullName = t.Value.Split('.');
          // For "srv01.corp.example.com" this adds server "srv01", domain "corp" and domain
          // "corp.example.com". A name with no dot adds nothing.
          if (fullName.Count() > 1)
          {
            context.AddServer(fullName[0], true);
            string[] domain = new System.Collections.Generic.List<string>(fullName).GetRange(1, fullName.Length - 1).ToArray();
            context.AddDomain(domain[0], true);
            string domains = string.Join(".", domain);
            context.AddDomain(domains, true);
          }
        }
      }
    }
  }
}
