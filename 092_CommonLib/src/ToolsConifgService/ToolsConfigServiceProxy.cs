/*
 * Fetches tool configuration from a primary server and fails over to a backup. The static
 * constructor starts from built-in primary and backup hosts, which a JSON file beside the assembly
 * may replace. GetTextConfig queries the active host and switches to the other host when the
 * status is neither success nor a client error, and the switch persists for later calls.
 */
using CommonLib.ToolsConifgService.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace CommonLib.ToolsConifgService
{
    public static class ToolsConfigServiceProxy
    {
        private static ToolsConfigServiceHost PrimaryHost;
        private static ToolsConfigServiceHost BackupHost;
        private static ToolsConfigServiceHost ActiveHost;


        public static string ToolName
        {
            get;
            set;
        }

        static ToolsConfigServiceProxy()
        {
            PrimaryHost = new ToolsConfigServiceHost()
            {
                HostName = ToolsConfigServiceHost.FunctionApp_Production_HostName,
                HostType = ToolsConfigServiceType.FunctionApp
            };
            BackupHost = new ToolsConfigServiceHost()
            {
                HostName = ToolsConfigServiceHost.GalretiaSymServer_HostName,
                HostType = ToolsConfigServiceType.GalretiaSymServer
            };
            ActiveHost = PrimaryHost;
            string currentProcessLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Replaces the last four characters of the assembly path, so "C:\x\CommonLib.dll"
            // becomes "C:\x\CommonLib.json".
            currentProcessLocation = currentProcessLocation.Substring(0, currentProcessLocation.Length - 4) + ".json";
            try
            {
                using (FileStream file = File.Open(currentProcessLocation, FileMode.Open))
                {
                    var obj = new DataContractJsonSerializer(typeof(List<ToolsConfigServiceHost>)).ReadObject(file) as List<ToolsConfigServiceHost>;
                    // The first entry replaces the primary and becomes active, and a second entry
                    // replaces the backup; further entries are ignored. A missing or unreadable
                    // file is swallowed, leaving the built-in hosts.
                    if (obj.Count > 0)
                    {
                        PrimaryHost = obj[0];
                        ActiveHost = PrimaryHost;
                    }
                    if (obj.Count > 1)
                    {
                        BackupHost = obj[1];
                    }
                }
            }
            catch
            {

            }
        }

        //https://www.restapitutorial.com/httpstatuscodes.html
        //https://en.wikipedia.org/wiki/List_of_HTTP_status_codes
        /// <summary>
        /// Get configuration from server
        /// </summary>
        /// <param name="path"></param>
        /// <param name="iProxy"></param>
        /// <returns></returns>
        public static ToolsConifgResult GetTextConfig(string path, System.Net.IWebProxy iProxy = null)
        {
            ToolsConifgResult mResult = new ToolsConifgResult();
            try
            {
                mResult = ActiveHost.Client.GetConifgResult(path, iProxy);
                // 200, 304 and any 4xx count as a real answer and are returned as-is; 404 / 100 is
                // 4, for example. A 0 from a network failure or a 5xx triggers failover instead.
                if ((mResult.HttpStatusCode == (int)System.Net.HttpStatusCode.OK) ||
                    (mResult.HttpStatusCode == (int)System.Net.HttpStatusCode.NotModified) ||
                    (mResult.HttpStatusCode / 100 == 4))
                {
                    return mResult;
                }
                else
                {
                    //switch to another host
                    ActiveHost = ActiveHost == PrimaryHost ? BackupHost : PrimaryHost;
                    // Only one retry is made, on the other host, and the first attempt is kept as
                    // PreviousResult so callers can see both.
                    var bPrimaryResult = ActiveHost.Client.GetConifgResult(path, iProxy);
                    bPrimaryResult.PreviousResult = mResult;
                    return bPrimaryResult;
                }
            }
            catch (Exception ex)
            {
                // An exception, such as one caused by a null ToolName, is reported through
                // ErrorString instead of being thrown, so Success is false.
                mResult.ErrorString = ex.Message;
                return mResult;
            }
        }
    }
}
