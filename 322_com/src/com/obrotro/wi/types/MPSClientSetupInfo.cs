/*
 * Holds the setup information for one client: a friendly name key, a directory and a file name.
 * All three are required at construction and never change afterwards. Equality covers all three
 * fields, and the hash XORs their string hashes.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wi.types
{
    public sealed class MPSClientSetupInfo
    {
        readonly String setupFilename;
        readonly String setupDirectory;
        readonly String friendlyNameKey;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "False alert")]
        public MPSClientSetupInfo(string key, string dir, string file)
        {
            // Rejecting nulls here is what lets ToString and GetHashCode use the fields without
            // null checks.
            if (key == null || dir == null || file == null)
                throw new ArgumentException("Cannot have null arguments");

            friendlyNameKey = key;
            setupDirectory = dir;
            setupFilename = file;
        }

        public String getFileName()
        {
            return setupFilename;
        }

        public String getDirectory()
        {
            return setupDirectory;
        }

        public String getFriendlyNameKey()
        {
            return friendlyNameKey;
        }

        public override string ToString()
        {
            // For example, key "k", directory "d" and file "f.exe" give "k : d/f.exe".
            return friendlyNameKey + " : " + setupDirectory + "/" + setupFilename;
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so swapping two field values yields the same hash. Equals still
            // tells such instances apart.
            return setupFilename.GetHashCode() ^ setupDirectory.GetHashCode() ^ friendlyNameKey.GetHashCode();
        }

        public override bool Equals(object o)
        {
            MPSClientSetupInfo other = o as MPSClientSetupInfo;
            if (other == null)
                return false;
            bool result = Object.Equals(this.setupFilename, other.setupFilename)
                && Object.Equals(this.setupDirectory, other.setupDirectory)
                && Object.Equals(this.friendlyNameKey, other.friendlyNameKey);
            return result;
        }
    }
}
