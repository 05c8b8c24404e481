using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Xunit;

namespace Authentication.Tests.CredentialWalletContract
{
    /// <summary>
    /// The credential wallet contract of part 120: the index a wallet files entries under, the
    /// entry's expiry and wiping, and the record that crosses the WCF wire.
    /// </summary>
    public class CredentialWalletContractTests
    {
        [Fact]
        public void NewIndexIsRandomAndFindsItsEntryFromTheRawBytes()
        {
            var stored = new Index();
            Assert.Equal(Index.IndexLength, stored.InnerIndex.Length);
            Assert.NotEqual(stored, new Index());

            // A wallet keys its entries by Index; a caller comes back with the raw bytes only.
            var wallet = new Dictionary<Index, string> { { stored, "entry" } };
            byte[] raw = stored.InnerIndex.ToArray();
            var lookup = new Index(raw);
            raw[0] ^= 0xFF;
            Assert.Equal("entry", wallet[lookup]);
            Assert.Equal(stored.ToString(), lookup.ToString());
        }

        [Fact]
        public void IndexesOfOtherBytesOrLengthsDiffer()
        {
            var index = new Index(new byte[] { 1, 2 });
            Assert.Equal(33, index.GetHashCode());
            Assert.Equal("01-02", index.ToString());
            Assert.False(index.Equals(new Index(new byte[] { 2, 1 })));
            Assert.False(index.Equals(new Index(new byte[] { 1, 2, 0 })));
            Assert.False(index.Equals(null));
            Assert.Throws<ArgumentNullException>(() => new Index(null));
        }

        [Fact]
        public void EntryExpiresAfterItsLifetime()
        {
            Assert.False(new Entry(new byte[] { 1 }).Expired);
            Assert.True(new Entry(DateTime.UtcNow.AddDays(-1), new byte[] { 1 }).Expired);
            Assert.False(new Entry(DateTime.UtcNow.AddDays(1), new byte[] { 1 }).Expired);
            Assert.True(Entry.HasExpired(DateTime.Now.AddDays(-1)));
            Assert.False(Entry.HasExpired(DateTime.Now.AddDays(1)));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Entry(TimeSpan.FromSeconds(-1), new byte[] { 1 }));
        }

        [Fact]
        public void DeletedEntryWipesItsOwnCopyOnly()
        {
            byte[] secret = { 7, 8, 9 };
            var entry = new Entry(TimeSpan.FromMinutes(5), secret);
            secret[0] = 0;
            byte[] held = entry.EncryptedPassword;
            Assert.Equal(new byte[] { 7, 8, 9 }, held);

            var record = new WalletRecord(entry, new Index());
            entry.Delete();

            Assert.True(entry.Deleted);
            Assert.Null(entry.EncryptedPassword);
            Assert.Equal(new byte[3], held);
            Assert.Equal(new byte[] { 7, 8, 9 }, record.EncryptedPassword);
        }

        [Fact]
        public void RecordCrossesTheWireAndIsWipedOnDispose()
        {
            var index = new Index();
            var entry = new Entry(TimeSpan.FromMinutes(10), new byte[] { 4, 5, 6 });
            var sent = new WalletRecord(entry, index);

            var serializer = new DataContractSerializer(typeof(WalletRecord));
            WalletRecord received;
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, sent);
                stream.Position = 0;
                received = (WalletRecord)serializer.ReadObject(stream);
            }

            Assert.Equal(index, received.Index);
            Assert.Equal(new byte[] { 4, 5, 6 }, received.EncryptedPassword);
            Assert.Equal(entry.Expires, received.Expires.ToUniversalTime());

            byte[] copy = received.EncryptedPassword;
            received.Dispose();
            Assert.Null(received.EncryptedPassword);
            Assert.Equal(new byte[] { 4, 5, 6 }, copy);
            Assert.Empty(new WalletRecord().EncryptedPassword);
        }
    }
}
