using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration
{
	/// <summary>
	/// Quotes values placed between double quotes on a process command line
	/// so that they are read back as a single argument.
	/// </summary>
	internal static class CommandLineArgument
	{
		/// <summary>
		/// Applies the Windows command-line parsing rules for quoted arguments: backslashes are
		/// literal unless they come before a double quote. The caller must wrap the result in
		/// double quotes.
		/// </summary>
		internal static string Escape(string value)
		{
			// Null or empty values are returned unchanged. Between the caller's quotes, an empty
			// value still yields one empty argument.
			if (String.IsNullOrEmpty(value))
			{
				return value;
			}

			var result = new StringBuilder();
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					// Backslashes are held back until the next character shows whether they come
					// before a quote.
					backslashes++;
					continue;
				}
				if (c == '"')
				{
					// Backslashes before a quote are doubled, and one more escapes the quote
					// itself. For example, a\"b becomes a\\\"b, which parses back to a\"b.
					result.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					result.Append('\\', backslashes);
				}
				result.Append(c);
				backslashes = 0;
			}
			// Trailing backslashes are doubled so the caller's closing quote ends the argument
			// instead of being escaped. For example, C:\dir\ becomes C:\dir\\.
			result.Append('\\', backslashes * 2);
			return result.ToString();
		}
	}

	/// <summary>
	/// Implements the IRequestGatewayUrl using the request file utility
	/// cmdline program. The exit code of that program is returned as
	/// the callback lookup result.
	/// </summary>
	public class DefaultRequestGateway : IRequestGatewayUrl
	{
		private readonly string fileUtility;

		/// <summary>
		/// Construct an instance of DefaultRequestGateway with a path to the request
		/// file utility.
		/// </summary>
		/// <param name="requestFileUtility">Path to the cmdline program that this will execute</param>
		public DefaultRequestGateway(string requestFileUtility)
		{
			this.fileUtility = requestFileUtility;
		}

		/// <summary>
		/// Request the callback lookup result for the supplied gateway url
		/// </summary>
		/// <param name="gatewayUrl">The url to request status from</param>
		/// <exception cref="ArgumentNullException">Thrown when the supplied gateway url is null or empty</exception>
		/// <returns>The exit code of the request file utility as a callback lookup result</returns>
		public CallbackLookupResult TryResolveGatewayUrl(string gatewayUrl)
		{
			if (String.IsNullOrEmpty(gatewayUrl))
			{
				throw new ArgumentNullException("gatewayUrl");
			}

			try
			{
				Trace.WriteLine(String.Format("DefaultRequestGateway::TryResolveGatewayUrl: Url {0}", gatewayUrl));

				var startInfo = new ProcessStartInfo(fileUtility, String.Format("-CallbackUrl \"{0}\"", CommandLineArgument.Escape(gatewayUrl)))
								{
									UseShellExecute = false,
									CreateNoWindow = true
								};
				// With UseShellExecute off, the utility runs directly from the given path, without
				// shell file associations.
				var process = Process.Start(startInfo);
				if (process != null)
				{
					// This blocks with no timeout until the utility exits.
					process.WaitForExit();
				}

				// If no exit code available then that is an error
				if (process == null) return CallbackLookupResult.CallbackCommunicationFailed;

				// Use the exit-code from the fileUtility process
				return (CallbackLookupResult)process.ExitCode;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(String.Format("DefaultRequestGateway::TryResolveGatewayUrl: An error occurred requesting gateway url {0}. {1}", gatewayUrl, ex));
				// The exception is rethrown after tracing, so the caller keeps the original stack
				// trace.
				throw;
			}
		}
	}

	/// <summary>
	/// Implements the IRequestSta using the request file utility
	/// cmdline program. The program checks the STA against the
	/// expected authority and writes the validation status to a
	/// result file, which is read back and returned.
	/// </summary>
	public class DefaultRequestSta : IRequestSta
	{
		private readonly string fileUtility;

		/// <summary>
		/// Construct an instance of DefaultRequestSta with a path to the request
		/// file utility
		/// </summary>
		/// <param name="requestFileUtility">Path to the cmdline program that this will execute</param>
		public DefaultRequestSta(string requestFileUtility)
		{
			fileUtility = requestFileUtility;
		}

		/// <summary>
		/// Request the STA Ticket Validity Result
		/// </summary>
		/// <param name="staUrl">The Sta url to test</param>
		/// <param name="expectedAuthority">The expected authority from the STA</param>
		/// <exception cref="ArgumentNullException">Thrown when the supplied sta url or expected authority is null</exception>
		/// <returns>Whether the STA is valid or not</returns>
		public StaValidationStatus TryResolveStaUrl(string staUrl, string expectedAuthority)
		{
			if (staUrl == null)
			{
				throw new ArgumentNullException("staUrl");
			}
			if (expectedAuthority == null)
			{
				throw new ArgumentNullException("expectedAuthority");
			}
			FileInfo resultFile = null;
			try
			{
				Trace.WriteLine(String.Format("DefaultRequestSta::TryResolveStaUrl: Authority {0}, Url {1}", expectedAuthority, staUrl));
				// A new GUID name keeps concurrent checks from sharing one result file.
				resultFile = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
				var startInfo = new ProcessStartInfo(fileUtility, String.Format("-StaId \"{0}\" -StaUrl \"{1}\" -StaResultFile \"{2}\"", CommandLineArgument.Escape(expectedAuthority), CommandLineArgument.Escape(staUrl), resultFile))
								{
									UseShellExecute = false,
									CreateNoWindow = true
								};
				var process = Process.Start(startInfo);
				if (process != null)
				{
					process.WaitForExit();
				}
				// FileInfo caches its state from when it was created, before the utility wrote the
				// file. Without Refresh, Exists would report false.
				resultFile.Refresh();
				if (resultFile.Exists)
				{
					using (var file = new FileStream(resultFile.FullName, System.IO.FileMode.Open))
					{
						var jsonSerializer = new DataContractJsonSerializer(typeof(StaValidationStatus));
						var validationStatus = (StaValidationStatus)jsonSerializer.ReadObject(file);
						return validationStatus;
					}
				}
				else
				{
					// A missing result file is also what happens when Process.Start returns null,
					// so that case surfaces as FileNotFoundException.
					throw new FileNotFoundException(resultFile.FullName);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(String.Format("DefaultRequestSta::TryResolveStaUrl: An error occurred requesting Authority {0}, Url {1}. {2}", expectedAuthority, staUrl, ex));
				throw;
			}
			finally
			{
				// The temporary file is removed on every path, including after a read or
				// deserialization failure. Exists reflects the last Refresh.
				if ((resultFile != null) && resultFile.Exists)
				{
					resultFile.Delete();
				}
			}
		}
	}

	public class DefaultZipManager : IConfigurationZipManager
	{
		private readonly string zipFileUtility;
		private const string zipCmdline                    = "-TargetZipPath \"{0}\" -FolderPath \"{1}\"";
		private const string unzipCmdline                  = "-ZipToExtract \"{0}\" -Folder \"{1}\"";

		public DefaultZipManager(string zipFileUtility)
		{
			this.zipFileUtility = zipFileUtility;
		}

		public void Zip(string zipFilePath, string targetFolder)
		{
			ExecuteProcess(zipCmdline, zipFilePath, targetFolder);
		}

		public void Upzip(string zipFilePath, string targetFolder)
		{
			ExecuteProcess(unzipCmdline, zipFilePath, targetFolder);
		}

		/// <summary>
		/// Returns once the utility exits. Its exit code is not examined here.
		/// </summary>
		private void ExecuteProcess(string cmdline, string zipFilePath, string targetFolder)
		{
			var startInfo = new ProcessStartInfo(zipFileUtility, string.Format(cmdline, CommandLineArgument.Escape(zipFilePath), CommandLineArgument.Escape(targetFolder)))
							{
								UseShellExecute = false,
								CreateNoWindow = true
							};
			var process = Process.Start(startInfo);
			if (process != null)
			{
				process.WaitForExit();
			}
		}
	}
}
