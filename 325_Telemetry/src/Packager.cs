using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Telemetry.Collection;
using Telemetry.ScoutCollector;


namespace Telemetry
{
	/// <summary>
	/// Runs the MEF-imported collectors into one zip with journal.json and, when a TargetFile is
	/// set, machine and upload metadata JSON.
	/// </summary>
	public class Packager
	{
		[ImportMany(typeof(ICollector))]
		ICollector[] _collectors;

		[Import]
		private HeaderGenerator _headerGenerator = new HeaderGenerator();

		private Stream _output;

		private readonly ICmdletCallback _callback;
		int stride;
		Object lockUpdate;

		public Packager(ICmdletCallback callback = null)
		{
			_callback = callback;
		}

		public void Upload(Stream stream)
		{
			if (_output == null)
			{
				throw new InvalidOperationException("Must call CollectData before calling upload.");
			}
			// Rewinds the package so it can be copied more than once; the stream must be seekable.
			_output.Seek(0, SeekOrigin.Begin);
			_output.CopyTo(stream);
		}

		public void CollectHeader(PackageContext context)
		{
			context.Header = _headerGenerator.CreateHeader(context);
		}

		private void HandleOutputPaths(PackageContext context, List<string> fileNames)
		{
			foreach (string outputPath in context.OutputPaths)
			{
				if (string.IsNullOrEmpty(outputPath))
				{
					throw new FileNotFoundException("Unable to access the file " + outputPath);
				}
				// Entry names are compared lower-cased, so a conflict is found regardless of case.
				if (fileNames.Contains(outputPath.ToLower()))
				{
					throw new InputPathConflictException(outputPath + " conflicts with other zip entries!");
				}
			}
		}

		public void CheckFileConflict(PackageContext context)
		{
			// Creating a new list as the Case for FileNames needs to be changed before checking
			List<string> fileNames = new List<string>();

			// Fetching all collectors's outputpath 
			foreach (ICollector collector in _collectors)
			{
				try
				{
					fileNames.Add(collector.ZipEntryName.ToLower());
				}
				catch (NotImplementedException)
				{
					/* Skip the Collector if NotImplemented */
				}
			}
			// Output paths are checked in preference to input paths; only one list is validated.
			if (context.OutputPaths != null)
			{
				HandleOutputPaths(context, fileNames);
			}
			else if (context.InputPaths != null)
			{
				HandleInputPaths(context, fileNames);
			}

		}

		private void HandleInputPaths(PackageContext context, List<string> fileNames)
		{
			foreach (string inputPath in context.InputPaths)
			{
				// A .zip input is compared without its extension, e.g. "logs.zip" becomes "logs";
				// other files keep their full name.
				string fileName = Path.GetExtension(inputPath) != ".zip" ? Path.GetFileName(inputPath) : Path.GetFileNameWithoutExtension(inputPath);
				if (string.IsNullOrEmpty(fileName))
				{
					throw new FileNotFoundException("Unable to access the file " + inputPath);
				}
				if (fileNames.Contains(fileName.ToLower()))
				{
					throw new InputPathConflictException(inputPath + " conflicts with other zip entries!");
				}
			}
		}

		List<ICollector> GetEnabledCollectors(PackageContext context)
		{
			var enabledCollectors = new List<ICollector>();

			foreach (ICollector collector in _collectors)
			{
				if (CollectorParameterParser.IsCollectorEnabled(collector.CollectorID, context))
				{
					try
					{
						if (collector.HaveDataAvailable(context))
						{
							enabledCollectors.Add(collector);
						}
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.TraceError("Exception in Collector {0} while checking for data. Error: {1}", collector.CollectorID, ex.Message);
						// Rethrown, so one collector failing its data check stops the whole
						// collection.
						throw;
					}
				}
			}

			return enabledCollectors;
		}

		private void DisposeParallelCollection(List<ICollector> enabledCollectors, PackageContext context, ZipArchive bundleZip)
		{
			//It is important to have both SecurityIdentifier.. for comparing and access token for impersonation. Using Username and Domain is unreliable.
			//https://social.technet.microsoft.com/Forums/ie/en-US/8e772181-fad0-4ec8-9d19-51817135f2ed/how-to-let-windowsidentityimpersonatehanlde-point-to-a-dummy-user-account
			SecurityIdentifier baseUser = WindowsIdentity.GetCurrent().User;
			// The token is taken on the calling thread so worker threads that run under another
			// identity can impersonate the caller.
			IntPtr baseUserToken = WindowsIdentity.GetCurrent().Token;
			//"Parallel.ForEach" could be dangerous for many reasons, but in this case, all our collections run as System and hence do not interact with SxS.All we are doing is just writing to disk.Shouldn't be a problem.
			Parallel.ForEach(enabledCollectors, c =>
			{
				try
				{
					if (baseUser.Equals(WindowsIdentity.GetCurrent().User))
					{ // Impersonation of base user is unnecessary in this case 
						c.Collect(new PackageArchiveWriter(bundleZip), context);
					}
					else
					{ // Collect(..) to be called only after Impersonation of base user
						using (WindowsIdentity.Impersonate(baseUserToken))
						{
							// since we are zipping to the same file, there could be some issue when the collector's collect 
							// method could be a delay in writing to the file because of thread contention.
							//see : https://msdn.microsoft.com/en-us/library/system.io.compression.zipfile.open%28v=vs.110%29.aspx?f=255&MSPPError=-2147217396
							// If anything else is expected it will simply throw Argument exception : which the next line will catch
							c.Collect(new PackageArchiveWriter(bundleZip), context);
						}
					}
				}
				catch (Exception e)
				{
					// A failing collector is logged to the journal and the others carry on.
					context.Journal.AddMessage("Packager", "Error occurred while parallely collecting " + c.CollectorID + ". " + e, new object[0]);
				}
				this.updateProgress();
			});
		}

		public void CollectData(PackageContext context, Stream stream = null)
		{
			_output = stream ?? new MemoryStream();

			var enabledCollectors = GetEnabledCollectors(context);
			if (enabledCollectors.Any())
			{
				// Collectors share 60 percent of progress, e.g. 7 collectors give 8 each, so
				// integer division leaves some percent unreported.
				stride = 60 / enabledCollectors.Count;
				// Boxes stride into an object used only as the progress lock; with no enabled
				// collectors it stays null and updateProgress is never called.
				lockUpdate = stride; // just taking in a different variable as source of truth which is not exposed outside the class.
			}
			// leaveOpen is true so _output stays usable for Upload after the archive is disposed
			// and its central directory is written.
			using (var bundleZip = new ZipArchive(_output, ZipArchiveMode.Create, true))
			{
				if (context.isParallel)
				{ DisposeParallelCollection(enabledCollectors, context, bundleZip); }
				else
				{
					foreach (ICollector collector in enabledCollectors)
					{
						try
						{
							collector.Collect(new PackageArchiveWriter(bundleZip), context);
						}
						catch (Exception e)
						{
							context.Journal.AddMessage("Packager", "Error occurred while collecting data for " + collector.CollectorID + ". " + e, new object[0]);
						}
						this.updateProgress();
					}
				}

				// The journal is written after all collectors so it holds their error messages.
				using (Stream stm = bundleZip.CreateEntry("journal.json").Open())
				{
					context.Journal.WriteToStream(stm);
				}

				if (context.ContainsKey("TargetFile"))
				{
					string fname = Path.GetFileNameWithoutExtension(context["TargetFile"]);

					// Do not change the output file name since CEIP analytics Python scripts are dependent on it.
					string outputFileName = Path.Combine(fname + ".json");
					// Written after the machine JSON; both use the TargetFile name without
					// extension, e.g. "a.zip" gives "a.json" and "a.upload.json".
					string encryptedOutputFileName = Path.Combine(fname + ".upload.json");

					WriteMachineJson(context, new PackageArchiveWriter(bundleZip), outputFileName);
					WriteMachineUploadJson(context, new PackageArchiveWriter(bundleZip), encryptedOutputFileName);
				}
			}
		}

		public void CollectDataByType(PackageContext context, Stream stream = null, string collectorType = "", bool supportJson = false)
		{
			_output = stream ?? new MemoryStream();

			// Only the SiteDataCollector type produces a package; any other type leaves _output
			// empty.
			if (!string.IsNullOrWhiteSpace(collectorType) && collectorType.Equals("SiteDataCollector"))
			{
				using (var bundleZip = new ZipArchive(_output, ZipArchiveMode.Create, true))
				{
					SiteDataCollector siteCollector = new SiteDataCollector();
					siteCollector.SupportJSOnExport = supportJson; // Flag for JSON based upload
					siteCollector.Collect(new PackageArchiveWriter(bundleZip), context);
				}
			}
		}

		private void updateProgress()
		{
			// Serialises progress calls coming from parallel collectors.
			lock (lockUpdate)
				if (_callback != null)
				{
					_callback.UpdateProgress(stride);
				}
		}

		private void WriteMachineJson(PackageContext context, PackageArchiveWriter packageArchiveWriter, string fileName)
		{
			using (MemoryStream stm = new MemoryStream())
			{
				using (StreamWriter stmWriter = new StreamWriter(stm, new UTF8Encoding(), 1024, true))
				{
					JavaScriptSerializer serializer = new JavaScriptSerializer();
					string data = serializer.Serialize(context.Header);
					stmWriter.Write(data);
				}

				stm.Seek(0, SeekOrigin.Begin);
				packageArchiveWriter.WritePackage(fileName, stm);
			}
		}

		private void WriteMachineUploadJson(PackageContext context, PackageArchiveWriter packageArchiveWriter, string fileName)
		{
			using (MemoryStream stm = new MemoryStream())
			{
				using (StreamWriter stmWriter = new StreamWriter(stm, new UTF8Encoding(), 1024, true))
				{
					JavaScriptSerializer serializer = new JavaScriptSerializer();
					// _output.Length is taken while the archive is still open, so it is the size
					// so far, not the final package size.
					var dictionaryParam = context.GetParamDictFromContext(_output.Length);
					var dictionaryHeaders = new Dictionary<string, string>
					{
						{"pk", context.CollectType == CollectTypeEnum.Ceip ? Configuration.Current.CEIPProductKey : Configuration.Current.CisProductKey } // product key / API key 
					};
					var dictionary = new Dictionary<string, Dictionary<string, string>>
					{
						{"headers", dictionaryHeaders},
						{"params" , dictionaryParam} // additional metadata for uploads
					};

					string data = serializer.Serialize(dictionary);
					stmWriter.Write(data);
				}

				stm.Seek(0, SeekOrigin.Begin);
				packageArchiveWriter.WritePackage(fileName, stm);
			}
		}
	}
}
