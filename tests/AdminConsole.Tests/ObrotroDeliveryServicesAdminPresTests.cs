using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Xunit;

namespace AdminConsole.Tests.Presentation
{
    public class ScopeNodeActionHelperTests
    {
        [Fact]
        public void CreatedActionRunsItsCallbackWhenTriggered()
        {
            object triggeredBy = null;
            var wrapper = ScopeNodeActionHelper.CreateAction("add", "Add", "Adds one", "tag", (sender, e) => triggeredBy = sender);

            var action = Assert.IsType<SyncAction>(wrapper.ActionsPaneItem);
            action.Trigger();

            Assert.Same(action, triggeredBy);
            Assert.Equal("tag", action.Tag);
            Assert.Throws<ArgumentNullException>(() => ScopeNodeActionHelper.CreateAction("", "Add", "Adds one", null));
        }

        [Fact]
        public void ExtensionActionsAreMergedBesideTheirNeighbours()
        {
            var actions = new List<ActionsPaneItemWrapper>
                {
                    ScopeNodeActionHelper.CreateAction("a", "A", "", null),
                    ScopeNodeActionHelper.CreateActionSeparator("sep"),
                    ScopeNodeActionHelper.CreateAction("b", "B", "", null)
                };
            var extensionActions = new List<ActionsPaneItemWrapper>
                {
                    ScopeNodeActionHelper.CreateAction("x", "X", "", "a", false, null, null),
                    ScopeNodeActionHelper.CreateAction("y", "Y", "", "a", false, null, null),
                    ScopeNodeActionHelper.CreateAction("z", "Z", "", "sep", true, null, null),
                    ScopeNodeActionHelper.CreateAction("lost", "L", "", "missing", true, null, null),
                    ScopeNodeActionHelper.CreateAction("b", "B again", "", null)
                };

            var merged = ScopeNodeActionHelper.AggregateActions(actions, extensionActions);

            Assert.Equal(new[] { "a", "x", "y", "z", "sep", "b", "lost" }, merged.Select(action => action.Id));
            Assert.Same(actions[2], merged[5]);
        }
    }

    public class GridViewModelTests
    {
        [Fact]
        public void ColumnsAreOrderedByNeighbourAndMergedByName()
        {
            var grid = new GridViewModel();
            var name = new GridColumnViewModel("name") { Name = "Name" };
            name.AddValue("one");
            grid.AddUpdateColumn(name);
            grid.AddUpdateColumn(new GridColumnViewModel("url") { Name = "Url" });
            grid.AddUpdateColumn(new GridColumnViewModel("id") { Name = "Id", InsertRelativeToId = "name", InsertBefore = true });
            var moreNames = new GridColumnViewModel("other") { Name = "Name" };
            moreNames.AddValue("two");
            grid.AddUpdateColumn(moreNames);

            Assert.Equal(new[] { "id", "name", "url" }, grid.Columns.Select(column => column.Id));
            Assert.Equal(new List<string> { string.Empty, "two", string.Empty }, grid.GetRowData(0));
        }
    }

    public class UrlValidatorTests
    {
        [Fact]
        public void ValidateNamesTheAllowedSchemesOrThePath()
        {
            var validator = new UrlValidator();

            Assert.Equal(UrlValidationResult.Valid, validator.Validate("https://store.example.com"));
            var scheme = validator.Validate("ftp://store.example.com");
            Assert.Equal(UrlValidationResult.InvalidScheme(), scheme);
            Assert.Equal("The URL scheme must be one of the following: http; https", scheme.InvalidReason);
        }
    }
}
