/*
 * Runs a series of server health checks and records their outcome in one shared PayloadData and
 * one error list, which DoWork then hands to the base class. DoWork calls DoProcess, which first
 * confirms the installation and stops with false if that fails; otherwise it runs the service,
 * domain-port, base URL, app pool, certificate and XML port checks, combining their results so
 * that each check still runs after an earlier one fails. Most checks call runPS with a script that
 * sits beside the assembly, and read a Dictionary<string, string> from the first output object,
 * keyed by "Result". Call order matters: CheckBaseUrl stores BaseUrl and ConfigPathList for the
 * certificate and loopback checks, CheckCredentialWalletService sets the flag CheckAppPool reads,
 * and FindSiteCertificate sets leafCert for the chain validation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Microsoft.Web.Administration;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Obrotro.SmartChecks.Core;

namespace Obrotro.SmartChecks.StoreFrontCheck
{
	/// <summary>
	/// The check methods take mData and mErrors by ref, and DoProcess passes these same fields, so
	/// every check writes into one payload and one error list.
	/// </summary>
	public class StoreFrontCheck : Obrotro.SmartChecks.Core.CheckBase
	{
		/// <summary>
		/// Standard Kerberos, LDAP and Kerberos password-change TCP ports, probed on the DNS domain
		/// name by CheckDCPorts.
		/// </summary>
		const int KERBEROS_PORT = 88;
		const int LDAP_PORT = 389;
		const int CHANGE_EXPIRED_PASSWORD_PORT = 464;

		/// <summary>
		/// Wraps one element of a built X509 chain, with its expiry flags computed once when the
		/// object is constructed.
		/// </summary>
		public class StoreFrontCertificateTarget
		{
			/// <summary>
			/// Left null by the parameterless constructor, so SubjectName, IssuerName and the Check
			/// methods need an instance built with the two-argument constructor.
			/// </summary>
			private X509ChainElement chainElement;
			private System.Diagnostics.TraceSource logger;

			public bool IsExpired;
			public bool IsExpiring;

			public virtual string SubjectName
			{
				get
				{
					return chainElement.Certificate.SubjectName.Name;
				}
			}

			public virtual string IssuerName
			{
				get
				{
					return chainElement.Certificate.IssuerName.Name;
				}
			}

			public StoreFrontCertificateTarget()
			{
			}

			public StoreFrontCertificateTarget(
				X509ChainElement chainElement,
				System.Diagnostics.TraceSource logger)
			{
				this.chainElement = chainElement;
				this.logger = logger;

				// IsExpired must be set first because CheckExpiring reads it and returns false for
				// an expired certificate; with the order swapped, an expired certificate would
				// also be flagged as expiring.
				IsExpired = this.CheckExpired();
				IsExpiring = this.CheckExpiring();
			}

			/// <summary>
			/// Check if this certificate has expired
			/// </summary>
			public bool CheckExpired()
			{
				var expired = false;

				// Every status entry is logged, and any entry equal to NotTimeValid marks the
				// element expired; other statuses, such as an untrusted root, do not change the
				// result.
				foreach (var chainElementStatus in chainElement.ChainElementStatus)
				{
					logger.TraceVerbose("Status = {0}", chainElementStatus.Status);
					logger.TraceVerbose("Status Information = {0}", chainElementStatus.StatusInformation);

					if (chainElementStatus.Status == X509ChainStatusFlags.NotTimeValid)
					{
						logger.TraceInformation("Certificate expired");
						expired = true;
					}
				}

				return expired;
			}

			/// <summary>
			/// Check if the certificate is about to expire
			/// </summary>
			public bool CheckExpiring()
			{
				if (IsExpired)
				{
					return false;
				}

				var expiring = false;

				// Local time plus one calendar month: a certificate ending in 20 days counts as
				// expiring, one ending in 40 days does not.
				var expireInAMonthDate = DateTime.Now.AddMonths(1);

				// Check if the certificate expires within the month
				if (chainElement.Certificate.NotAfter < expireInAMonthDate)
				{
					logger.TraceInformation("Certificate will expire in a month");
					expiring = true;
				}

				return expiring;
			}

			/// <summary>
			/// Check if the certificate is self signed
			/// </summary>
			public virtual bool CheckIsSelfSigned()
			{
				// Compares the encoded subject and issuer names byte by byte; the issuer's
				// signature is not verified, so a match on names alone counts as self signed.
				return chainElement.Certificate.SubjectName.RawData.SequenceEqual(chainElement.Certificate.IssuerName.RawData);
			}
		}

		/// <summary>
		/// Each instance starts with a new payload and error list that the checks fill and DoWork
		/// publishes.
		/// </summary>
		public StoreFrontCheck()
		{
			CheckId = new Guid("dd9ff33d-46a5-426f-9b02-ba9e96fb5e8d");
			CheckVersion = new Version(0, 3, 0, 0);
			CheckName = "StoreFront Check";

			mData = new PayloadData();
			mErrors = new List<string>();
		}

		protected override Guid CheckId { get; }

		protected override string CheckName { get; }

		protected override Version CheckVersion { get; }

		/// <summary>
		/// execute the main steps of StoreFron Check
		/// </summary>
		protected override bool? DoWork()
		{
			// The logger is closed at the end of DoWork, so nothing should log through it after
			// this method returns.
			Logger.TraceInformation("Performing StoreFront Check Begin");
			var check = DoProcess();
			Data = mData;
			Errors = mErrors;
			Logger.TraceInformation("Performing StoreFront Check End");
			Logger.Close();
			return check;
		}

		internal bool DoProcess()
		{
			var result = true;

			// Without an installation nothing else runs, and the rest of the payload keeps its
			// default values.
			if (!CheckSFInstalled(ref mData, ref mErrors))
			{
				return false;
			}

			// Each check call comes before "&& result" so it always executes; written as "result
			// && Check...", a single false would short-circuit and skip every later check.
			result = CheckDefaultDomainService(ref mData, ref mErrors);
			result = CheckCredentialWalletService(ref mData, ref mErrors) && result;

			result = CheckDCPorts(ref mData, ref mErrors) && result;

			// CheckBaseUrl must run before CheckCertificate, which reads BaseUrl, and
			// CheckCredentialWalletService must run before CheckAppPool, which reads its flag.
			result = CheckBaseUrl(ref mData, ref mErrors) && result;
			result = CheckAppPool(ref mData, ref mErrors) && result;
			result = CheckCertificate(ref mData, ref mErrors) && result;

			result = CheckXMLPort(ref mData, ref mErrors) && result;
			return result;
		}

		internal bool CheckXMLPort(ref PayloadData data, ref List<string> errors)
		{
			var psResults = runPS("GetBrokerServicePort.ps1");

			// Starts as matching; only a "Failed" script result clears it. The method returns
			// false for a script failure, "Exception" or "Failed", and true for any other Result
			// value.
			data.IsXMLPortMatch = true;

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke GetBrokerServicePort.ps1");
				errors.Add("Failed while invoke GetBrokerServicePort.ps1");
				return false;
			}

			// The script's first output must be a Dictionary<string, string>; the cast and the key
			// lookups throw if it is not or a key is absent.
			Dictionary<string, string> result = (Dictionary<string, string>)psResults[0].BaseObject;

			if (result["Result"] == "Exception")
			{
				Logger.TraceInformation("Failed to get broker service port, exception:" + result["Message"]);
				errors.Add("Failed to get broker service port, exception:" + result["Message"]);
			}
			else if (result["Result"] == "Failed")
			{
				// On a mismatch, ConfigPort is the port in the configuration file and STFPort or
				// STFTLSPort the one reported as open; a Transport of " https " trims and
				// upper-cases to HTTPS, so STFTLSPort is used, e.g. 443.
				data.PortInFile = int.Parse(result["ConfigPort"].Trim());
				data.XMLPort = int.Parse(result["STFPort"].Trim());
				if (result["Transport"].Trim().ToUpper() == "HTTPS")
				{
					data.XMLPort = int.Parse(result["STFTLSPort"].Trim());
				}
				data.IsXMLPortMatch = false;
                Logger.TraceInformation("XML port mismatched. Configured In file:{0}; Opened on DDC {1}", data.PortInFile, data.XMLPort);
			}
			else
			{
				if (result["Result"] == "Success")
				{
					Logger.TraceInformation("XML port marched.");
				}
				else if (result["Result"] == "Skipped")
				{
					Logger.TraceInformation("Skiped. Message:" + result["Message"]);
				}
				// Unknown Result values fall here too and count as a pass, with nothing logged.
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true when BaseUrl is not https, the version is below 3 or unknown, or no config
		/// paths are known; otherwise every listed web.config must set the webReceiver loopback to
		/// OnUsingHttp.
		/// </summary>
		internal bool CheckOnUsingHttpBeUsedForHttps(ref PayloadData data, ref List<string> errors)
		{
			data.IsOnUsingHttpBeUsedForHttps = true;
			if (data.BaseUrl == null || !data.BaseUrl.ToLower().StartsWith("https://"))
			{
				Logger.TraceInformation("Skip checking Web Receiver loopback configuration due to BaseUrl not using https.");
				return data.IsOnUsingHttpBeUsedForHttps;
			}
			if (data.SFVersion == null || data.SFVersion.Major < 3)
			{
				Logger.TraceInformation("Skip checking Web Receiver loopback configuration due to StoreFront verion not greater than 3.0.");
				return data.IsOnUsingHttpBeUsedForHttps;
			}
			if (data.ConfigPathList == null)
			{
				Logger.TraceInformation("Skip checking Web Receiver loopback configuration due to not able to find web.config.");
				return data.IsOnUsingHttpBeUsedForHttps;
			}
			try
			{
				// The list is semicolon separated and blank entries are skipped: "a;;b; " yields
				// only a and b.
				foreach (var configPath in data.ConfigPathList.Split(";".ToCharArray()))
				{
					if (configPath.Trim() == string.Empty)
					{
						continue;
					}

					XDocument xDoc;
					// DTDs are rejected and no XmlResolver is set, so loading a config resolves no
					// external resources.
					var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
					using (var reader = XmlReader.Create(configPath.Trim(), readerSettings))
					{
						xDoc = XDocument.Load(reader);
					}
					// Any missing element or attribute along this path throws a
					// NullReferenceException, which the catch below turns into an error entry.
					var loopback = xDoc.Root
						.Element("obrotro.deliveryservices")
						.Element("webReceiver")
						.Element("serverSettings")
						.Element("communication")
						.Attribute("loopback");
					// The flag is only ever lowered, so one file without OnUsingHttp makes the
					// overall result false; the log line prints this cumulative flag, not the
					// current file's value.
					if (loopback.Value != "OnUsingHttp")
					{
						data.IsOnUsingHttpBeUsedForHttps = false;
                    }

					Logger.TraceInformation("Web Receiver loopback configuration is{0} OnUsingHttp in {1}", data.IsOnUsingHttpBeUsedForHttps ? "" : " not", configPath);
				}
			}
			catch (Exception ex)
			{
				Logger.TraceInformation("Failed to check Web Receiver loopback configuration, Error message:" + ex.Message);
				errors.Add("Failed to check Web Receiver loopback configuration, Error message:" + ex.Message);
			}

			// After an exception the result is whatever the flag held when the failing file was
			// reached.
			return data.IsOnUsingHttpBeUsedForHttps;
		}

		/// <summary>
		/// verify server certificte
		/// </summary>
		internal bool CheckCertificate(ref PayloadData mData, ref List<string> mErrors)
		{
			try
			{
				var baseUrl = mData.BaseUrl;

				// An empty BaseUrl, for example after CheckBaseUrl failed, counts as a pass, not a
				// failure.
				if (string.IsNullOrEmpty(baseUrl))
				{
					Logger.TraceInformation("Skip performing Certificate Check due to BaseUrl issue.");
					return true;
				}

				Uri uri = null;

				try
				{
					uri = new Uri(baseUrl);
				}
				catch(Exception ex)
				{
					Logger.TraceException(ex);
					Logger.TraceInformation("BaseUrl is not valid.");
				}

				// Only the http scheme is skipped; every other scheme goes on to the binding
				// lookup.
				if (uri != null && uri.Scheme.ToLower() == "http")
				{
					Logger.TraceInformation("Skip performing Certificate Check due to http binding in BaseUrl.");
					return true;
				}


				mData.SSLPort = uri.Port;

				//in version 2.0 https binding is done on 443. Its recommended to have https url in base url so rely on url

				var foundSite = false;
				// FindSiteCertificate returns true only when the bound certificate was found in
				// the store; foundSite separately reports whether the web site itself exists.
				mData.CertificateNotBound = !FindSiteCertificate(uri.Port, out foundSite);

				// With no site, the result is false and the chain fields of the payload are left
				// untouched.
				if (!foundSite)
				{
					//if we could not find the default web site to rule out at least its unknown to us
					return false;
				}

				//if we have any issue in validating the certificate same will be captured and we can ignore the return
				var isCertificateChainVerified = true;

				// Chain validation reads leafCert, so it runs only when a certificate was actually
				// found.
				if (!mData.CertificateNotBound)
				{
					isCertificateChainVerified = ValidateCertificateChain(ref mData);
				}

				//Both the certificate binding should be valid and certificate chain also should be valid
				return !mData.CertificateNotBound && isCertificateChainVerified;
			}
			catch (Exception ex)
			{
				Logger.TraceException(ex);
				mErrors.Add(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// The result starts true only for a non-empty chain and turns false on any expired
		/// element, any expiring element, or a chain whose top is not self signed.
		/// </summary>
		internal bool ValidateCertificateChain(ref PayloadData mData)
		{
			var expiredSubjects = new List<string>();
			var expiringSubjects = new List<string>();

			var targetList = GetCertificateTarget();

			var result = targetList.Count > 0;

			foreach (var target in targetList)
			{
				// The continue keeps an expired element out of the expiring list.
				if (target.IsExpired)
				{
					expiredSubjects.Add(target.SubjectName);
					continue;
				}

				if (target.IsExpiring)
				{
					expiringSubjects.Add(target.SubjectName);
				}
			}

			mData.SubjectExpiredInChain = expiredSubjects.Count > 0;

			if (mData.SubjectExpiredInChain)
			{
				Logger.TraceInformation("One or more certificates expired");
				// The subject arrays are assigned only when non-empty, so otherwise they keep
				// their earlier values.
				mData.ExpiredSubjects = expiredSubjects.ToArray();

				result = false;
			}
			else
			{
				Logger.TraceInformation("No certificates expired");
			}

			mData.SubjectExpiringInChain = expiringSubjects.Count > 0;

			if (mData.SubjectExpiringInChain)
			{
				Logger.TraceInformation("One or more certificates will be expiring within a month");
				mData.ExpiringSubjects = expiringSubjects.ToArray();

				result = false;
			}
			else
			{
				Logger.TraceInformation("No certificates expiring");
			}

			// X509Chain lists elements from the leaf up, so the last one is the highest
			// certificate that could be found; if it is not self signed, its issuer, e.g.
			// "CN=Root", is recorded as the missing subject.
			var lastTarget = targetList[targetList.Count - 1];

			mData.MissingSubjectInChain = !lastTarget.CheckIsSelfSigned();

			if (mData.MissingSubjectInChain)
			{
				Logger.TraceInformation(
					"Certificate chain for server certificate [{0}]) is missing a certificate [{1}]",
					GetLeafCertSubjectName(),
					lastTarget.IssuerName);

				mData.MissingSubject = lastTarget.IssuerName;
				mData.LeafSubject = GetLeafCertSubjectName();

				result = false;
			}
			else
			{
				Logger.TraceInformation("Certificates chain is completed");
			}

			return result;
		}

		/// <summary>
		/// Builds the chain for leafCert with revocation checking off, so no revocation lists are
		/// fetched; a failed Build is only logged, and the elements that were built are still
		/// returned, leaf first.
		/// </summary>
		public virtual List<StoreFrontCheck.StoreFrontCertificateTarget> GetCertificateTarget()
		{
			var targetList = new List<StoreFrontCheck.StoreFrontCertificateTarget>();

			var chain = new X509Chain();

			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

			if (!chain.Build(leafCert))
			{
				Logger.TraceVerbose(
					"Certificate chain for server certificate [{0}] is invalid",
					GetLeafCertSubjectName());
			}

			//chain elements also include the leaf certificate
			var chainEnumerator = chain.ChainElements.GetEnumerator();

			while (chainEnumerator.MoveNext())
			{
				var current = chainEnumerator.Current;

				targetList.Add(
					new StoreFrontCheck.StoreFrontCertificateTarget(current, Logger));
			}

			return targetList;
		}

		/// <summary>
		/// Needs leafCert, which only a successful FindSiteCertificate sets.
		/// </summary>
		public virtual string GetLeafCertSubjectName()
		{
			return leafCert.SubjectName.Name;
		}

		/// <summary>
		/// Looks up the web site named by GetSiteName through IIS ServerManager, takes the first
		/// https binding on the given port, and loads its certificate from the LocalMachine store
		/// named by the binding.
		/// </summary>
		public virtual bool FindSiteCertificate(int port, out bool foundSite)
		{
			Logger.TraceInformation("Finding site certificate");

			foundSite = false;
			// Cleared at the start so a certificate from an earlier call is never reused.
			leafCert = null;

			try
			{
				string siteName = GetSiteName();

				using (ServerManager serverManager = new ServerManager())
				{
					Site defaultWebSite = serverManager.Sites[siteName];

					if (defaultWebSite == null)
					{
						var error = string.Format("Web site '{0}' not found", siteName);
						// Writes to the mErrors field directly rather than through a parameter.
						mErrors.Add(error);
						Logger.TraceError(error);
						return false;
					}

					foundSite = true;
					Logger.TraceInformation("Found web site '{0}'", siteName);

					//required binding https protocol and the port HTTPS site is running on
					Binding applicableBinding = null;

					foreach (var binding in defaultWebSite.Bindings)
					{
						Logger.TraceVerbose("Binding information = {0}", binding.BindingInformation);

						// The protocol comparison is case-sensitive, and the first matching
						// binding wins.
						if (binding.Protocol == "https" && binding.EndPoint.Port == port)
						{
							applicableBinding = binding;
							break;
						}
					}

					if (applicableBinding == null)
					{
						Logger.TraceInformation("Https binding is not configured for port {0}", port);
					}
					//found binding
					else if (applicableBinding.CertificateHash == null)
					{
						Logger.TraceInformation("CertificateHash is undefined for port {0}", port);
					}
					else
					{
						Logger.TraceVerbose("Https binding is configured for port {0}", port);

						//thumbprint which is simply sha1sum value of cert
						//Binding.CertificateHash = sha1sum binary and not string
						StringBuilder sb = new StringBuilder();

						// Each hash byte becomes two uppercase hex digits: bytes 0x0A, 0xFF give
						// "0AFF", so a 20-byte SHA-1 hash gives a 40-character thumbprint.
						for (int i = 0; i < applicableBinding.CertificateHash.Length; ++i)
						{
							sb.AppendFormat("{0:X2}", applicableBinding.CertificateHash[i]);
						}

						var thumbprint = sb.ToString();

						Logger.TraceVerbose("Certificate's thumbprint is {0}", thumbprint);

						//find cert and check for validation
						X509Store certStore = new X509Store(
							applicableBinding.CertificateStoreName, 
							StoreLocation.LocalMachine);

						certStore.Open(OpenFlags.ReadOnly);

						// validOnly is false, so expired or untrusted certificates are still
						// returned and the chain check can report them.
						var certCollection = certStore.Certificates.Find(
							X509FindType.FindByThumbprint,
							sb.ToString(),
							false);

						if (certCollection != null && 0 < certCollection.Count && certCollection[0] != null)
						{
							leafCert = certCollection[0];
							Logger.TraceInformation(
								"Certificate with thumbprint {0} is found",
								thumbprint);
							return true;
						}

						// Falls through to return false while foundSite stays true, so the caller
						// marks the certificate as not bound.
						Logger.TraceInformation(
							"Certificate with thumbprint {0} could not be found",
							thumbprint);
					}
				}
			}
			catch (Exception ex)
			{
				// An exception after the site was found leaves foundSite true.
				Logger.TraceException(ex);
				var errString = string.Format("Failed to obtain certificate information for port '{0}'", port);
				Logger.TraceError(errString);
				mErrors.Add(errString);
			}

			Logger.TraceInformation("Cannot find certificate bound");
			return false;
		}

		/// <summary>
		/// function to get SF site name
		/// </summary>
		/// <returns></returns>
		private string GetSiteName()
		{
			// Returns an empty string whenever the script fails or reports no site name.
			var psResults = runPS("GetSfSiteName.ps1");

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke GetSfSiteName.ps1");
				return string.Empty;
			}

			Dictionary<string, string> result = (Dictionary<string, string>)psResults[0].BaseObject;

			if (result["Result"] == "Success" && result["SiteName"] != string.Empty)
			{
				Logger.TraceInformation("Get SF SiteName success.");
				return result["SiteName"];
			}
			else
			{
				Logger.TraceInformation("Get SF SiteName fail.");
			}

			return string.Empty;
		}

		internal bool CheckSFInstalled(ref PayloadData data, ref List<string> errors)
		{
			// Reset first, so each failure path reports not installed.
			data.IsSFInstalled = false;

			var psResults = runPS("CheckSFInstalled.ps1");

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke CheckSFInstalled.ps1");
				errors.Add("Failed while invoke CheckSFInstalled.ps1");
				return false;
			}

			Dictionary<string, string> rs = (Dictionary<string, string>)psResults[0].BaseObject;

			if (rs["Result"] == "Success")
			{
				data.IsSFInstalled = true;

				Logger.TraceInformation("Found " + rs["Name"] + " " + rs["Version"]);

				try
				{
					data.SFVersion = Version.Parse(rs["Version"]);
				}
				catch
				{
					Logger.TraceInformation("Failed to parse SFVersion from string " + rs["Version"]);
				}
			}
			else 
			{
				Logger.TraceInformation("Obrotro StoreFront isn't installed");
			}

			return data.IsSFInstalled;
		}

		internal bool CheckAppPool(ref PayloadData data, ref List<string> errors)
		{
			// With the wallet service stopped, this check is reported as passed without querying
			// the pool.
			if (!data.IsCredentialWalletServiceRunning)
			{
				Logger.TraceWarning("Credential Wallet Service is not running, so ignore check for Obrotro Delivery Services Authentication.");
				data.IsAppPoolObrotroDeliveryServicesAuthenticationClrVersionCorrect = true;
				return true;
			}

			string clrVersion = GetAppPoolClrVersion("Obrotro Delivery Services Authentication");

			if (string.IsNullOrEmpty(clrVersion))
			{
				errors.Add("Get app pool version fail.");
				return false;
			}

			try
			{
				// A leading v or V is stripped: "v4.0" parses to major 4 and passes, "v2.0" gives
				// 2 and fails. The flag is only ever set to true here, so on failure the method
				// returns the value the payload already held.
				if (Version.Parse(clrVersion.ToUpper().StartsWith("V") ? clrVersion.Substring(1) : clrVersion).Major >= 4)
				{
					data.IsAppPoolObrotroDeliveryServicesAuthenticationClrVersionCorrect = true;

					Logger.TraceInformation("Check app pool version passed");
				}
				else
				{
					Logger.TraceInformation("Check app pool version failed with version: " + clrVersion);
				}
			}
			catch (Exception ex)
			{
				Logger.TraceInformation("Failed while parsing app pool version with exception: " + ex.Message);
				errors.Add("Failed while parsing app pool version with exception: " + ex.Message);
			}

			return data.IsAppPoolObrotroDeliveryServicesAuthenticationClrVersionCorrect;
		}

		internal string GetAppPoolClrVersion(string poolName)
		{
			// Each dictionary entry becomes a named script parameter, here poolName.
			Dictionary<string, string> Params = new Dictionary<string, string>();
			Params.Add("poolName", poolName);
			var psResults = runPS("GetAppPoolClrVersion.ps1", Params);

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke GetAppPoolClrVersion.ps1");
				return string.Empty;
			}

			Dictionary<string, string> rs = (Dictionary<string, string>)psResults[0].BaseObject;

			if (rs["Result"] == "Success" && rs["ClrVersion"] != string.Empty)
			{
				Logger.TraceInformation("Get ClrVersion for " + poolName + " success.");
				return rs["ClrVersion"];
			}
			else
			{
				Logger.TraceInformation("Get ClrVersion for " + poolName + " fail.");
			}

			return string.Empty;
		}

		internal bool CheckBaseUrl(ref PayloadData data, ref List<string> errors)
		{
			bool loopbackOn = false;
			// GetBaseUrl also fills loopbackOn and data.ConfigPathList as side effects.
			string strBaseUrl = GetBaseUrl(ref loopbackOn, ref data);

			if (string.IsNullOrEmpty(strBaseUrl))
			{
				errors.Add("Get SF BaseUrl fail.");
				return false;
			}

			// Stored before the host is extracted, so later checks see BaseUrl even when host
			// extraction fails.
			data.BaseUrl = strBaseUrl;

			string serverName = getServerName(strBaseUrl);

			if (string.IsNullOrEmpty(serverName))
			{
				Logger.TraceInformation("Get SF ServerName from BaseUrl fail.");
				return false;
			}

			// Both checks run and both flags are set before they are combined.
			data.IsBaseUrlFqdnInUse = checkBaseUrlFqdnInUse(serverName, ref errors);
			data.IsBaseUrlResolvedToLocalIp = checkBaseUrlResolvedToLocalIp(serverName, loopbackOn, ref errors);

			return data.IsBaseUrlFqdnInUse && data.IsBaseUrlResolvedToLocalIp;
		}

		private string getServerName(string url)
		{
			try
			{
				Uri uri = new Uri(url);
				Logger.TraceInformation("Get SF ServerName from BaseUrl success.");
				// DnsSafeHost drops the port and, for IPv6, the brackets.
				return uri.DnsSafeHost;
			}
			catch (Exception ex)
			{
				Logger.TraceInformation("Failed while getting SF ServerName from BaseUrl with exception: " + ex.Message);
			}

			return string.Empty;
		}

		internal string GetBaseUrl(ref bool isLoopbackOn, ref PayloadData data)
		{
			var psResults = runPS("GetSfBaseUrl.ps1");

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke GetSfBaseUrl.ps1");
				return string.Empty;
			}

			Dictionary<string, string> result = (Dictionary<string, string>)psResults[0].BaseObject;

			if (result["Result"] == "Success" && result["BaseUrl"] != string.Empty)
			{
				Logger.TraceInformation("Get SF BaseUrl success.");
				// bool.Parse accepts "True" or "false" in any case; any other text throws a
				// FormatException.
				isLoopbackOn = bool.Parse(result["LoopBackOn"]);
				data.ConfigPathList = result["ConfigPathList"];
				return result["BaseUrl"];
			}
			else
			{
				Logger.TraceInformation("Get SF BaseUrl fail.");
			}
			return string.Empty;
		}

		private bool checkBaseUrlFqdnInUse(string serverName, ref List<string> errors)
		{
			string ipPattern = "\\d+\\.\\d+\\.\\d+\\.\\d+";

			if (Regex.Match(serverName, ipPattern).Success)
			{
				Logger.TraceInformation("BaseUrl is using IP " + serverName + " as host name.");
				return false;
			}

			// Requires at least two dots between non-space characters: "store.example.com" passes,
			// while "store.local" and "localhost" fail. An IPv6 host such as "::1" also fails
			// here.
			string fqdnPattern = "\\S+\\.\\S+\\.\\S+";

			if (!Regex.Match(serverName, fqdnPattern).Success)
			{
				Logger.TraceInformation("BaseUrl is not using FQDN format host name " + serverName + ".");
				return false;
			}

			Logger.TraceInformation("Check BaseUrl is using FQDN format host name passed.");
			return true;
		}

		private bool checkBaseUrlResolvedToLocalIp(string serverName, bool isLoopbackOn, ref List<string> errors)
		{
			try
			{
				List<string> localIpList = new List<string>();

				// Local addresses are gathered from this machine's host name and compared as
				// strings.
				foreach (IPAddress localIpAddress in Dns.GetHostAddresses(Dns.GetHostName()))
				{
					localIpList.Add(localIpAddress.ToString());
				}

				Logger.TraceInformation("Get local ip list success.");

				foreach (IPAddress resolvedIpAddress in Dns.GetHostEntry(serverName).AddressList)
				{
					if (!localIpList.Contains(resolvedIpAddress.ToString()) && !isLoopbackOn)
					{
						Logger.TraceInformation("BaseUrl can be resolved to " + resolvedIpAddress.ToString() + " which is not a local ip. And the loopback seems Off. isLoopbackOn" + isLoopbackOn.ToString());
						return false;
					}
				}
			}
			catch (SocketException ex)
			{
				// Only socket errors are caught here; any other exception propagates to the
				// caller.
				Logger.TraceInformation("Failed while resolving BaseUrl to ip with exception: " + ex.Message);
				return false;
			}

			Logger.TraceInformation("Check BaseUrl can be resolved to LocalIP passed.");
			return true;
		}

		/// <summary>
		/// Returns true only when a TCP connection opens; a null host returns false without a
		/// connection attempt, and the client is closed on every path.
		/// </summary>
		public virtual bool ConnectTcpPort(string host,  int port)
		{
			bool result = false;

			if (host == null)
			{
				return false;
			}

			TcpClient tcpClient = new TcpClient();
			try
			{
				tcpClient.Connect(host, port);
				result = true;
				Logger.TraceInformation("Check connection to " + host + ":" + port + " success");
			}
			catch  (System.Net.Sockets.SocketException ex)
			{
				Logger.TraceInformation("Connect " + host + ":" + port + " failed:" + ex.Message);
			}
			finally
			{
				tcpClient.Close();
			}

			return result;
		}

        internal bool CheckDCPorts(ref PayloadData data, ref List<string> errors)
		{
			data.IsKerberosPortOpened = false;
			data.IsLDAPPortOpened = false;
			data.IsChangeExpiredPasswordPortOpened = false;
			data.DCName = null;

			try
			{
				// USERDNSDOMAIN holds the DNS domain of the logged-on user; if it is unset, the
				// value is null and all three port checks fail. The connection relies on DNS
				// resolving the domain name to a domain controller.
				data.DCName = System.Environment.GetEnvironmentVariable("USERDNSDOMAIN");
			}
			catch (Exception ex)
			{
				Logger.TraceInformation("Failed while get domain controller, Error message:" + ex.Message);
				errors.Add("Failed while get domain controller, Error message:" + ex.Message);
			}

			// All three ports are probed, even after one fails, so each flag is always set.
			data.IsKerberosPortOpened = ConnectTcpPort(data.DCName, KERBEROS_PORT);
			data.IsLDAPPortOpened = ConnectTcpPort(data.DCName, LDAP_PORT);
			data.IsChangeExpiredPasswordPortOpened = ConnectTcpPort(data.DCName, CHANGE_EXPIRED_PASSWORD_PORT);
			return data.IsKerberosPortOpened && data.IsLDAPPortOpened && data.IsChangeExpiredPasswordPortOpened;
		}


		/// <summary>
		/// Passes only when the membership script reports "Success" for the given account name.
		/// </summary>
		internal bool CheckObrotroConfigurationReplicationInLocalAdminGroup(ref PayloadData data, ref List<string> errors)
		{
			string accountName = @"NT SERVICE\ObrotroConfigurationReplication";

			data.IsObrotroConfigurationReplicationInLocalAdminGroup = false;
			
			Dictionary<string, string> Params = new Dictionary<string, string>();
			Params.Add("accountName", accountName);
			var psResults = runPS("CheckAccountInLocalAdminGroup.ps1", Params);

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke CheckAccountInLocalAdminGroup.ps1");
				errors.Add("Failed while invoke CheckAccountInLocalAdminGroup.ps1");
				return false;
			}

			Dictionary<string, string> rs = (Dictionary<string, string>)psResults[0].BaseObject;

			if (rs["Result"] == "Success")
			{
				data.IsObrotroConfigurationReplicationInLocalAdminGroup = true;
				Logger.TraceInformation("{0} account is in local Administrators group", accountName);
				return true;
			}
			else
			{
				Logger.TraceInformation("{0} account is not in local Administrators group", accountName);
			}

			return false;
		}

		internal bool CheckObrotroConfigurationReplicationService(ref PayloadData data, ref List<string> errors)
		{
			//need to check for the Configuration Replication service
			data.IsObrotroConfigurationReplicationServiceRunning = false;

			Dictionary<string, string> Params = new Dictionary<string, string>();
			Params.Add("serviceName", "ObrotroConfigurationReplication");
			var psResults = runPS("CheckServiceRunning.ps1", Params);

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke CheckServiceRunning.ps1");
				errors.Add("Failed while invoke CheckServiceRunning.ps1");
				return false;
			}

			Dictionary<string, string> rs = (Dictionary<string, string>)psResults[0].BaseObject;

			// Requires both a "Success" result and a State of exactly "Running"; a stopped or
			// missing service gives false with no error entry.
			if (rs["Result"] == "Success" && rs["State"] == "Running")
			{
				data.IsObrotroConfigurationReplicationServiceRunning = true;
				Logger.TraceInformation("Obrotro Configuration Replication is running");
				return true;
			}
			else
			{
				Logger.TraceInformation("Obrotro Configuration Replication isn't running");
			}
		
			return false;
		}

		/// <summary>
		/// Besides its own result, this check sets the flag that CheckAppPool depends on, so it
		/// must run first.
		/// </summary>
		internal bool CheckCredentialWalletService(ref PayloadData data, ref List<string> errors)
		{
			//need to check for the Credential Wallet
			data.IsCredentialWalletServiceRunning = false;

			Dictionary<string, string> Params = new Dictionary<string, string>();
			Params.Add("serviceName", "ObrotroCredentialWallet");
			var psResults = runPS("CheckServiceRunning.ps1", Params);

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke CheckServiceRunning.ps1");
				errors.Add("Failed while invoke CheckServiceRunning.ps1");
				return false;
			}

			Dictionary<string, string> rs = (Dictionary<string, string>)psResults[0].BaseObject;

			if (rs["Result"] == "Success" && rs["State"] == "Running")
			{
				data.IsCredentialWalletServiceRunning = true;
				Logger.TraceInformation("Obrotro Credential Wallet is running");
				return true;
			}
			else
			{
				Logger.TraceInformation("Obrotro Credential Wallet isn't running");
			}

			return false;
		}

		internal bool CheckDefaultDomainService(ref PayloadData data, ref List<string> errors)
		{
			//need to check for the Default Domain Service
			data.IsDefaultDomainServiceRunning = false;

			Dictionary<string, string> Params = new Dictionary<string, string>();
			Params.Add("serviceName", "ObrotroDefaultDomainService");
			var psResults = runPS("CheckServiceRunning.ps1", Params);

			if (psResults == null)
			{
				Logger.TraceInformation("Failed while invoke CheckServiceRunning.ps1");
				errors.Add("Failed while invoke CheckServiceRunning.ps1");
				return false;
			}

			Dictionary<string, string> rs = (Dictionary<string, string>)psResults[0].BaseObject;

			// Same rule as the other service checks: a Success result with State "Running" is the
			// only pass.
			if (rs["Result"] == "Success" && rs["State"] == "Running")
			{
				data.IsDefaultDomainServiceRunning = true;
				Logger.TraceInformation("Obrotro Default Domain Services is running");
				return true;
			}
			else
			{
				Logger.TraceInformation("Obrotro Default Domain Services isn't running");
			}

			return false;
		}

		/// <summary>
		/// Function to run PowerShell scrip
		/// </summary>
		/// <param name="psscript"></param>
		/// <param name="dictParams"></param>
		/// <returns></returns>
		public virtual Collection<PSObject> runPS(string psscript, Dictionary<string, string> dictParams = null)
		{
			Logger.TraceInformation("Run PS:" + dllPath + psscript);
			// A new runspace is made for every script and closed in the finally block, so no state
			// is carried from one script to the next.
			// The default runspace and a PowerShell pipeline on it: PowerShell Standard has neither
			// RunspaceConfiguration (gone in PowerShell 7 too) nor Pipeline.
			Runspace runSpace = RunspaceFactory.CreateRunspace();
			runSpace.Open();

			PowerShell pipeLine = PowerShell.Create();
			pipeLine.Runspace = runSpace;
			// The full file path is used as the command, so the script is found beside the
			// assembly rather than through the session's path.
			Command command = new Command(dllPath + psscript);
			
			if (dictParams != null)
			{
				foreach (var param in dictParams)
				{
					// Each pair becomes a named script parameter, for example
					// serviceName=ObrotroCredentialWallet.
					command.Parameters.Add(param.Key, param.Value);
				}
			}

			pipeLine.Commands.AddCommand(command);
			Collection<PSObject> psResults = null;

			try
			{
				psResults =  pipeLine.Invoke();
			}
			catch (Exception ex)
			{
				Logger.TraceInformation("Exception found: " + ex.ToString());
				mErrors.Add(ex.Message);
			}
			finally
			{
				// Runs even after an exception, so the runspace is always released.
				runSpace.Close();
				runSpace.Dispose();
			}

			return psResults;
		}

		/// <summary>
        /// Variables
        /// </summary>
        internal string dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
        private List<string> mErrors = null;
        private PayloadData mData = null;
        /// <summary>
        /// Set by FindSiteCertificate and read by GetCertificateTarget and GetLeafCertSubjectName;
        /// null until a bound certificate is found.
        /// </summary>
        private X509Certificate2 leafCert = null;
	}
}
