/*
 * Declares fixed GUIDs for four updater plug-ins, plus read-only Id, Name and InfoText properties
 * for describing a plug-in.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord
{
    public class ObrotroUpdaterPlugin
    {
        public static readonly Guid OnlinePluginGuid = new Guid("A9852000-047D-11DD-95FF-0800200C9A66");
        public static readonly Guid OfflinePluginGuid = new Guid("2C882560-4469-4E65-9EBE-4A842840F273");
        public static readonly Guid SecureAccessPluginGuid = new Guid("b9852000-041d-11ff-25ff-0800400c9a66");
        public static readonly Guid HDXRealTimeMediaEnginePluginGuid = new Guid("DF0F00A4-BB7E-4af5-915F-F0A674B2264A");

        /// <summary>
        /// The setters are private, so these values can only be assigned inside this class.
        /// </summary>
        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string InfoText { get; private set; }
    }
}
