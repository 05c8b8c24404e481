/*
 * Uploads a telemetry package to CIS using a small state machine driven by DoUpload; the package
 * is either collected live by a Packager or read from a saved bundle file. _state starts at
 * uploadToCis. UploadToCis moves it to complete on success or to uploadToNetworkShare on failure.
 * UploadToNetworkShare only advances it to writeToLocalDisk, and WriteToLocalDisk saves the
 * package under the temp folder and then sets complete. Only live collections fall back to local
 * disk; a saved bundle gets one upload attempt.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Telemetry.Communication;
using Telemetry.Resource;

namespace Telemetry
{
	public class PackageManager
	{
		enum uploadState
		{
			uploadToCis, uploadToNetworkShare, writeToLocalDisk, complete
		};

		enum UploadSource
		{
			liveCollect, savedBundle
		}

		private readonly UploadSource _uploadSource;

		private readonly Packager _packager;
		private readonly string _bundlePath;
		/// <summary>
		/// Every step shares this state and it is never reset, so calling DoUpload again on an
		/// instance that has reached complete uploads nothing.
		/// </summary>
		private uploadState _state;
		private readonly PackageContext _context;
		private readonly ICmdletCallback _callback;

		public PackageManager(Packager packager, PackageContext context, ICmdletCallback callback)
		{
			_uploadSource = UploadSource.liveCollect;
			_packager = packager;
			_context = context;
			_state = uploadState.uploadToCis;
			_callback = callback;
		}

		public PackageManager(string bundlePath, PackageContext context, ICmdletCallback callback)
		{
			_uploadSource = UploadSource.savedBundle;
			_bundlePath = bundlePath;
			_context = context;
			_state = uploadState.uploadToCis;
			_callback = callback;
		}

		private async Task UploadToCis(string uploadToken)
		{
			var cisClient = new CisClient(_callback, null, false);
			try
			{
				string fileName = "";

				if (_uploadSource == UploadSource.liveCollect)
					fileName = await cisClient.DoUploadAsync(_packager, uploadToken, _context);
				else if (_uploadSource == UploadSource.savedBundle)
					fileName = await cisClient.DoUploadAsync(_bundlePath, uploadToken, _context);

				// CEIP collections raise their own uploaded event; a null context is treated as a
				// non-CEIP upload.
				if (_context != null && _context.CollectType == CollectTypeEnum.Ceip)
				{
					EventLogger.RaiseCeipPackageUploadedToCis(fileName);
				}
				else
				{
					EventLogger.RaisePackageUploadedToCis(fileName);
				}
			}
			catch (System.Net.Http.HttpRequestException e)
			{
				string msg = string.Format(Strings.UploadToCISException, e.Message);
				EventLogger.RaiseUploadToCISException(e.Message);

				// Setting this state sends the next DoUpload iteration to the fallback path, and
				// DoUpload catches the wrapped exception and rethrows it after the loop.
				_state = uploadState.uploadToNetworkShare;
				throw new InvalidOperationException(msg, e);
			}
			catch (Exception e)
			{
				string msg = string.Format(Strings.UploadToCISException, e.Message);
				EventLogger.RaiseUploadToCISException(e.Message);

				_state = uploadState.uploadToNetworkShare;
				throw new InvalidOperationException(msg, e);
			}

			_state = uploadState.complete;
		}

		private void UploadToNetworkShare()
		{
			_state = uploadState.writeToLocalDisk;
		}

		private void WriteToLocalDisk()
		{
			// The name uses a 12-hour clock with the current culture's AM/PM designator, and
			// FileMode.Create in WriteToFile replaces any file already at that path.
			string filename = string.Format(System.Globalization.CultureInfo.CurrentCulture,"Pkg-{0:yyyy-MM-dd_hh-mm-ss-tt}.zip", DateTime.Now);
			string baseDirectory = Path.Combine(Path.GetTempPath(), Strings.ObrotroTelemetryService);
			Directory.CreateDirectory(baseDirectory);
			string outputPath = Path.Combine(baseDirectory, filename);
			try
			{
				WriteToFile(outputPath);
			}
			catch (Exception e)
			{
				// Write failures are only logged, and the state still moves to complete so the
				// DoUpload loop ends.
				EventLogger.RaiseWriteToLocalDiskException(e.Message);
			}
			_state = uploadState.complete;
		}

		/// <summary>
		/// Copies the packager's collected stream into a new or truncated file. UnauthorizedAccess,
		/// Security, DirectoryNotFound and IO exceptions are rethrown as the same type with a
		/// localized message. Anything else, such as Packager.Upload failing before CollectData has
		/// run, is wrapped in InvalidOperationException.
		/// </summary>
		public void WriteToFile(string path)
		{
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Create))
				{
					_packager.Upload(fs);
					EventLogger.RaisePackageWrittenTo(path);
				}
			}
			catch (UnauthorizedAccessException e)
			{
				throw new UnauthorizedAccessException(string.Format(Strings.UnauthorizedAccessException, e.Message));
			}
			catch (System.Security.SecurityException e)
			{
				throw new System.Security.SecurityException(string.Format(Strings.SecurityException, e.Message));
			}
			catch (DirectoryNotFoundException e)
			{
				throw new DirectoryNotFoundException(string.Format(Strings.DirectoryNotFoundException, e.Message));
			}
			catch (IOException e)
			{
				throw new IOException(string.Format(Strings.IOException, e.Message));
			}
			catch (Exception e)
			{
				throw new InvalidOperationException(e.Message, e);
			}
		}

		public async Task DoUpload(string uploadToken, string path)
		{
			Exception exception = null;
			int retryCount = 0;

			do
			{
				switch (_state)
				{
					case uploadState.uploadToCis:
						try
						{
							await UploadToCis(uploadToken);
						}
						catch (InvalidOperationException e)
						{
							exception = e;
						}

						retryCount++;
						break;
					case uploadState.uploadToNetworkShare:
						UploadToNetworkShare();
						break;
					case uploadState.writeToLocalDisk:
						WriteToLocalDisk();
						break;
					case uploadState.complete:
						break;
				}

				if (_state == uploadState.complete && _uploadSource == UploadSource.liveCollect)
				{
					break;
				}
			} while (_uploadSource != UploadSource.savedBundle || _state == uploadState.uploadToCis);

			// A CIS failure is still thrown here even when the local-disk fallback has succeeded.
			if (exception != null)
				throw exception;
		}
	}
}
