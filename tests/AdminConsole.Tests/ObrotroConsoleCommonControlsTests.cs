using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obrotro.Console.CommonControls;
using Obrotro.Console.CommonControls.ActiveDirectory;
using Obrotro.Console.CommonControls.Commands;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.Console.CommonControls.ListControls;
using Obrotro.Console.CommonControls.Services;
using Xunit;

namespace AdminConsole.Tests.CommonControls
{
    // ViewModelBase's property handlers (LinkDependentProperty, RegisterOnPropertyChangedHandler)
    // listen through WPF's PropertyChangedEventManager, which Mono's WindowsBase leaves
    // unimplemented, so only the parts that run without it are tested here.
    public class Person : ViewModelBase
    {
        public bool AllowSelection = true;

        protected override bool OnBeforeIsSelectedChanged(bool newValue)
        {
            return AllowSelection;
        }

        public void Run(Action background, Action foreground, Action<Exception> error, Action done)
        {
            RunBackgroundTask(background, foreground, error, done);
        }
    }

    public class ViewModelBaseTests
    {
        [Fact]
        public void SelectionAndCheckEventsFollowTheirRules()
        {
            var person = new Person();
            var events = new List<string>();
            person.Selected += (s, e) => events.Add("Selected");
            person.IsSelectedChanged += (s, e) => events.Add("IsSelectedChanged");
            person.IsCheckedChanged += (s, e) => events.Add("IsCheckedChanged");
            person.IsCheckedChangedViaProperty += (s, e) => events.Add("ViaProperty");

            Assert.True(person.IsEnabled);
            person.IsSelected = true;
            person.IsSelected = true;
            person.IsSelected = false;
            Assert.Equal(new[] { "Selected", "IsSelectedChanged", "IsSelectedChanged" }, events);

            events.Clear();
            person.AllowSelection = false;
            person.IsSelected = true;
            Assert.False(person.IsSelected);

            person.IsChecked = null;
            person.IsChecked = null;
            Assert.Equal(new[] { "IsCheckedChanged", "ViaProperty" }, events);
        }

        [Fact]
        public void BackgroundFailureGoesToTheErrorHandlerAndSkipsTheForegroundTask()
        {
            var person = new Person();
            var done = new ManualResetEvent(false);
            Exception caught = null;
            var foregroundRan = false;

            person.Run(() => { throw new InvalidOperationException("fetch failed"); },
                       () => foregroundRan = true,
                       ex => caught = ex,
                       () => done.Set());

            Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.False(foregroundRan);
            Assert.Equal("fetch failed", caught.Message);
            Assert.Throws<ArgumentNullException>(() => person.Run(null, null, null, null));
        }
    }

    public class SimpleCommandTests
    {
        [Fact]
        public void CanExecuteChangeRaisesPropertyChangedThenCanExecuteChanged()
        {
            var runs = 0;
            var command = new SimpleCommand(() => runs++);
            var events = new List<string>();
            command.PropertyChanged += (s, e) => events.Add(e.PropertyName);
            command.CanExecuteChanged += (s, e) => events.Add("CanExecuteChanged");

            command.CanExecute = true;
            command.CanExecute = false;
            Assert.Equal(new[] { "CanExecute", "CanExecuteChanged" }, events);
            Assert.False(((System.Windows.Input.ICommand)command).CanExecute(null));

            ((System.Windows.Input.ICommand)command).Execute(null);
            Assert.Equal(1, runs);
            Assert.Throws<ArgumentNullException>(() => new SimpleCommand(null));
        }
    }

    public class Row : ICanBeGrouped
    {
        public string Group { get; set; }
        public int Size { get; set; }
        public string Name { get; set; }
        public Header Header { get; set; }

        public IGroupHeader GetGroupHeader(string propertyName)
        {
            return Header;
        }
    }

    public class Header : IGroupHeader
    {
        public string Group { get; set; }
        public bool IsExpanded { get; set; }
        public event EventHandler ExpandedChanged { add { } remove { } }

        public int CompareTo(IGroupHeader other)
        {
            return string.CompareOrdinal(Group, ((Header)other).Group);
        }
    }

    public class ComparerGeneratorTests
    {
        private static SortDefinition Key(string field, object comparer, ListSortDirection direction)
        {
            return new SortDefinition { FieldName = field, Comparer = comparer, Direction = direction };
        }

        [Fact]
        public void LaterKeysBreakTiesAndEachKeyKeepsItsDirection()
        {
            var rows = new List<Row>
            {
                new Row { Size = 1, Name = "a" },
                new Row { Size = 2, Name = "b" },
                new Row { Size = 1, Name = "c" },
            };
            var comparer = ComparerGenerator.Generate(
                new[] { Key("Size", Comparer<int>.Default, ListSortDirection.Descending), Key("Name", StringComparer.Ordinal, ListSortDirection.Ascending) },
                ListSortDirection.Ascending, typeof(Row), "Size");

            var sorted = rows.OrderBy(r => r, Comparer<Row>.Create((x, y) => comparer.Compare(x, y))).Select(r => r.Name);
            Assert.Equal(new[] { "b", "a", "c" }, sorted);

            // The comparer must be an IComparer<T> for the property's own type.
            Assert.Throws<ArgumentException>(() => ComparerGenerator.Generate(
                new[] { Key("Size", StringComparer.Ordinal, ListSortDirection.Ascending) },
                ListSortDirection.Ascending, typeof(Row), "Size"));
        }

        [Fact]
        public void GroupHeadersStayAboveTheirRowsInBothDirections()
        {
            var x = new Header { Group = "x" };
            var y = new Header { Group = "y" };
            var items = new List<object>
            {
                new Row { Name = "y1", Header = y }, x, new Row { Name = "x1", Header = x }, y,
                new Row { Name = "x2", Header = x },
            };

            foreach (var direction in new[] { ListSortDirection.Ascending, ListSortDirection.Descending })
            {
                var comparer = ComparerGenerator.Generate(
                    new[] { Key("Name", StringComparer.Ordinal, direction) }, direction, typeof(Row), "Group");
                var sorted = items.OrderBy(i => i, Comparer<object>.Create(comparer.Compare))
                                  .Select(i => i is Header ? "[" + ((Header)i).Group + "]" : ((Row)i).Name);

                var expected = direction == ListSortDirection.Ascending
                                   ? new[] { "[x]", "x1", "x2", "[y]", "y1" }
                                   : new[] { "[y]", "y1", "[x]", "x2", "x1" };
                Assert.Equal(expected, sorted);
            }
        }
    }

    public class ActiveDirectoryUIServiceTests
    {
        private class PickingHost : IDialogHost
        {
            public ADIdentityPicker Picker;
            public bool Ok = true;

            public bool ShowDialog(CommonDialog dialog)
            {
                Picker = (ADIdentityPicker)dialog;
                Picker.Identities.Add(new ADIdentity("S-1-5-21-7", "Ann Smith", "CORP\\ann"));
                return Ok;
            }
        }

        [Fact]
        public void UserAndGroupPickerOffersBothTypesAndReturnsTheChosenAccounts()
        {
            var host = new PickingHost();
            var accounts = new ActiveDirectoryUIService().ShowUserAndGroupPicker(host, true);

            var account = Assert.Single(accounts);
            Assert.Equal("S-1-5-21-7", account.Sid);
            Assert.Equal("Ann Smith", account.Name);
            Assert.Equal("CORP\\ann", account.SamName);

            var picker = host.Picker;
            Assert.True(picker.MultipleSelect);
            foreach (var scope in new[] { picker.CatalogScope, picker.EnterpriseScope, picker.ExternalJoinedDomainScope, picker.JoinedDomainScope })
            {
                Assert.True(scope.DialogOptions.DefaultFilterUsers && scope.DialogOptions.DefaultFilterGroups);
                Assert.False(scope.DialogOptions.DefaultFilterComputers);
                Assert.True(scope.DownLevelFilter.Users && scope.DownLevelFilter.GlobalGroups);
                Assert.False(scope.DownLevelFilter.Computers);
                Assert.Equal(DsopFilterMode.Enabled, scope.Filter.GlobalGroupsSe);
                Assert.Equal(DsopFilterMode.Enabled, scope.Filter.DomainLocalGroupsDl);
                Assert.Equal(DsopFilterMode.Disabled, scope.Filter.Computers);
            }

            host.Ok = false;
            Assert.Null(new ActiveDirectoryUIService().ShowComputerPicker(host, false));
            Assert.Equal(DsopFilterMode.Enabled, host.Picker.JoinedDomainScope.Filter.Computers);
            Assert.Equal(DsopFilterMode.Disabled, host.Picker.JoinedDomainScope.Filter.Users);
        }
    }
}
