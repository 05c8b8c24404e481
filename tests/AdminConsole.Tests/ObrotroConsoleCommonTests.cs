using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Obrotro.Console.Common;
using Obrotro.Console.Common.CallbackEventArguments;
using Obrotro.Console.Common.Csv;
using Obrotro.Console.Common.StateManagement;
using Xunit;

namespace AdminConsole.Tests.ConsoleCommon
{
    public class CsvTests
    {
        private static string Write(CsvTable table)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            CsvWriter.WriteToCsv(writer, table);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void WrittenTableReadsBackWithQuotesAndCommas()
        {
            var table = new CsvTable("Name", "Url", "Note");
            table.AddRow(new Dictionary<string, string> { { "Name", "Store, One" }, { "Url", "http://a/b" }, { "Note", "say \"hi\"" } });
            table.AddRow(new Dictionary<string, string> { { "Name", "Two" }, { "Note", "x" } });

            var text = Write(table);
            Assert.Equal("Name,Url,Note\r\n\"Store, One\",http://a/b,\"say \"\"hi\"\"\"\r\nTwo,,x\r\n".Replace("\r\n", Environment.NewLine), text);

            var read = new CsvTable("Name", "Url", "Note");
            CsvReader.ReadData(Reader(text), read);
            var rows = read.Rows.ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal("Store, One", rows[0]["Name"]);
            Assert.Equal("say \"hi\"", rows[0]["Note"]);
            Assert.Equal("", rows[1]["Url"]);
            Assert.Equal("x", rows[1]["Note"]);
        }

        [Fact]
        public void ReaderRejectsOtherHeadersAndDropsMissingTrailingFields()
        {
            var table = new CsvTable("A", "B");
            Assert.Throws<InvalidColumnHeadersException>(() => CsvReader.ReadData(Reader("B,A\n1,2\n"), table));
            Assert.Empty(table.Rows);

            CsvReader.ReadData(Reader("A,B\n\n 1 ,\n3,4,5\n"), table);
            var rows = table.Rows.ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal("1", rows[0]["A"]);
            Assert.False(rows[0].ContainsKey("B"));
            Assert.Equal(2, rows[1].Count);
        }

        [Fact]
        public void TableRejectsTheSameRowTwice()
        {
            var table = new CsvTable("A");
            var row = new Dictionary<string, string> { { "A", "1" } };
            table.AddRow(row);
            Assert.Throws<DuplicateRowException>(() => table.AddRow(row));
        }
    }

    public class ListUtilitiesTests
    {
        [Fact]
        public void SynchronizeListsUpdatesMatchesInPlace()
        {
            var existing = new ObservableCollection<int[]> { new[] { 5, 0 }, new[] { 1, 0 }, new[] { 3, 0 } };
            var kept = existing[2];
            existing.SynchronizeLists(new[] { new[] { 3, 9 }, new[] { 2, 0 }, new[] { 7, 0 } }, (old, upd) => old[1] = upd[1], (x, y) => x[0].CompareTo(y[0]));

            Assert.Equal(new[] { 2, 3, 7 }, existing.Select(x => x[0]));
            Assert.Same(kept, existing[1]);
            Assert.Equal(9, kept[1]);
        }

        [Fact]
        public void ValuesAsStringUsesResourcesAndRemovesDuplicates()
        {
            Assert.Equal("(none)", new string[0].ValuesAsString());
            Assert.Equal("b, a, B", new[] { "b", "a", "B" }.ValuesAsString());
            Assert.Equal("a, b", new[] { "b", "a", "B" }.ValuesAsString(true));
            Assert.Equal("b, a, B", new[] { "b", "a", "B" }.ValuesAsString(true, false, false));
        }

        [Fact]
        public void RemoveItemsMatchesByReference()
        {
            var a = new string('a', 1);
            var b = new string('b', 1);
            var list = new List<string> { a, b, new string('a', 1) };
            list.RemoveItems(new[] { a, new string('b', 1) });
            Assert.Equal(2, list.Count);
            Assert.Same(b, list[0]);
            Assert.NotSame(a, list[1]);
        }

        [Fact]
        public void ListDiffAndListsMatch()
        {
            Assert.Null(ListUtilities.ListDiff(new[] { 1, 2 }, new[] { 2, 1 }));
            var diff = ListUtilities.ListDiff(new[] { 1, 2 }, new[] { 2, 3, 3 });
            Assert.Equal(new[] { 3 }, diff.Added);
            Assert.Equal(new[] { 1 }, diff.Removed);

            Assert.True(ListUtilities.ListsMatch<int>(null, null));
            Assert.False(ListUtilities.ListsMatch(new[] { 1 }, null));
            Assert.False(ListUtilities.ListsMatch(new[] { 1, 2 }, Enumerable.Range(1, 3)));
            Assert.False(ListUtilities.ListsMatch(Enumerable.Range(1, 3), new[] { 1, 2 }));
            Assert.True(ListUtilities.ListsMatch(new[] { "A" }, new[] { "a" }, StringComparer.OrdinalIgnoreCase));
        }

        [Fact]
        public void ChunkSplitsWithTrailingPart()
        {
            Assert.Equal(new[] { 2, 2, 1 }, Enumerable.Range(0, 5).Chunk(2).Select(c => c.Count()));
            Assert.Throws<ArgumentException>(() => new[] { 1 }.Chunk(0).ToList());
        }

        [Fact]
        public void MonitorConnectFollowsObservableCollection()
        {
            var items = new ObservableCollection<string> { "a" };
            var log = new List<string>();
            items.MonitorConnect(i => { log.Add("+" + i); return i.ToUpperInvariant(); }, (i, state) => log.Add("-" + state));
            items.Add("b");
            items.Remove("a");
            items[0] = "c";
            Assert.Equal(new[] { "+a", "+b", "-A", "-B", "+c" }, log);
        }
    }

    public class TwoWayDictionaryTests
    {
        [Fact]
        public void KeepsBothDirectionsOneToOne()
        {
            var map = new TwoWayDictionary<int, string> { { 1, "a" }, { 2, "b" } };
            Assert.Equal(2, map.GetKeyFromValue("b"));
            Assert.Throws<ArgumentException>(() => map.Add(3, "a"));
            Assert.False(map.ContainsKey(3));

            map[1] = "b";
            Assert.Single(map);
            Assert.Equal(1, map.Reverse["b"]);
            Assert.False(map.Reverse.ContainsKey("a"));

            map.Reverse.Add("z", 26);
            Assert.Equal("z", map[26]);
            Assert.True(map.Remove(26));
            Assert.False(map.Reverse.ContainsKey("z"));
        }
    }

    public class StateManagementTests
    {
        public class Settings : ICommitableObject
        {
            public EditableProperty<string> Name { get; } = new EditableProperty<string>();
            public EditableProperty<int> Port { get; } = new EditableProperty<int>();
            public bool IsStale { get { return EditablePropertyUtil.PerformIsStaleCheck(this); } }
            public event EventHandler EditEnded { add { } remove { } }
            public object GetUpdatedValue() { return EditablePropertyUtil.GetEditablePropertyChanges(this); }
            public void BeginEdit() { }
            public void EndEdit() { EditablePropertyUtil.PerformEndEdit(this); }
            public void CancelEdit() { EditablePropertyUtil.PerformCancelEdit(this); }
        }

        [Fact]
        public void EditsAreReportedThenCancelledOrCommitted()
        {
            var settings = new Settings();
            settings.Name.SetValue("store", PropertyValueType.Base);
            settings.Port.SetValue(80, PropertyValueType.Base);
            var ended = 0;
            settings.Port.EditEnded += (s, e) => ended++;

            settings.Port.SetValue(443, PropertyValueType.Editable);
            Assert.True(settings.IsStale);
            Assert.Equal(new Dictionary<string, string> { { "Name", "store" }, { "Port", "443" } }, settings.GetUpdatedValue());

            settings.CancelEdit();
            Assert.Equal(80, settings.Port.GetValue(PropertyValueType.Editable));
            Assert.False(settings.IsStale);

            settings.Name.SetValue("other", PropertyValueType.Editable);
            settings.EndEdit();
            Assert.Equal("other", settings.Name.BaseValue);
            Assert.Equal(2, ended);
        }

        [Fact]
        public void CollectionPropertyTracksAddedAndRemoved()
        {
            var property = new EditableCollectionProperty<string>();
            property.SetValue(new[] { "a", "b" }, PropertyValueType.Base);
            var editable = property.GetValue(PropertyValueType.Editable);
            editable.Add("c");
            editable.Remove("a");
            Assert.Equal(new[] { "c" }, property.AddedItems);
            Assert.Equal(new[] { "a" }, property.RemovedItems);
            Assert.Equal(new[] { "a", "b" }, property.GetValue(PropertyValueType.Base));

            property.DiscardChanges();
            Assert.False(property.IsStale);
            Assert.Equal(new[] { "a", "b" }, property.GetValue(PropertyValueType.Editable));

            var committed = false;
            property.ChangesCommitted += (s, e) => committed = true;
            property.GetValue(PropertyValueType.Editable).Add("d");
            Assert.True(property.IsStale);
            property.CommitChanges();
            Assert.True(committed);
            Assert.False(property.IsStale);
            Assert.Equal(new[] { "a", "b", "d" }, property.GetValue(PropertyValueType.Base));
        }
    }

    public class ErrorAndOperationTests
    {
        private class HiddenException : Exception, IHideErrorDetails
        {
            public HiddenException(string message, Exception inner) : base(message, inner) { }
            public bool HideErrorDetails { get { return true; } }
        }

        [Fact]
        public void ErrorCollectionDescribesExceptionsInOrder()
        {
            var errors = new UIErrorCollection(new InvalidOperationException("outer", new Exception("inner")));
            Assert.True(errors.ErrorIsException);
            errors.Add("plain");
            errors.Add(new HiddenException("hidden", new Exception("secret")));
            Assert.False(errors.ErrorIsException);
            Assert.Null(errors.ErrorException);
            Assert.Equal(new[] { "outer" + Environment.NewLine + "Caused by: inner", "plain", "hidden" }, errors.ToList());
        }

        [Fact]
        public void SynchronizerWaitsForResultFromAnotherThread()
        {
            using (var sync = new OperationCompleteSynchronizer<int>())
            {
                Assert.Throws<InvalidOperationException>(() => sync.GetArgs());
                OperationCompleteHandler<int> handler = sync.EventSink;
                new Thread(() => handler(this, new OperationCompleteArgs<int>(42))).Start();
                Assert.Equal(42, sync.WaitForResults());
                Assert.Same(this, sync.GetSender());
            }
        }

        [Fact]
        public void SynchronizerRethrowsFailureAndCancel()
        {
            using (var sync = new OperationCompleteSynchronizer())
            {
                sync.EventSink(this, new OperationCompleteArgs(new IOException("disk"), OperationStatus.Failed));
                Assert.Equal("disk", Assert.Throws<IOException>(() => sync.WaitForResults()).Message);
            }
            using (var sync = new OperationCompleteSynchronizer<string>())
            {
                sync.EventSink(this, new OperationCompleteArgs<string>(OperationStatus.Canceled));
                Assert.Throws<OperationCanceledException>(() => sync.GetResults());
            }
            Assert.Throws<InvalidOperationException>(() => new OperationCompleteArgs(OperationStatus.Failed));
        }

        [Fact]
        public void WorkQueueRunsInOrderAndSurvivesHandledExceptions()
        {
            var queue = new ThreadPoolWorkQueue();
            var done = new List<int>();
            queue.ExceptionHandler = ex => ex is ApplicationException;
            queue.QueueAction(() => { Thread.Sleep(50); done.Add(1); });
            queue.QueueAction(() => { throw new ApplicationException(); });
            queue.QueueAction(() => done.Add(3));
            queue.Drain();
            Assert.Equal(new[] { 1, 3 }, done);

            queue.Dispose();
            Assert.Throws<ObjectDisposedException>(() => queue.QueueAction(() => { }));
            Assert.Throws<ObjectDisposedException>(() => queue.Drain());
        }
    }
}
