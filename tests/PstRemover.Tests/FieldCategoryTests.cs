/*
 * The category fields dialog's view model: shown fields, defaults, the selection handed to the
 * remover, and Reset.
 */
using System.Linq;
using PstRemover.ViewModels;
using Xunit;

namespace PstRemover.Tests
{
    public class FieldCategoryTests
    {
        [Fact]
        public void ShowsCategoryWithItsDefaultsTicked()
        {
            FieldCategoryViewModel fields = new FieldCategoryViewModel();

            // ShowCategory sets the header from the category name and fills CurrentFields with
            // that category's fields. For Contact, the defaults ticked are Full Name, Email
            // Address and Mobile Number, in that order.
            fields.ShowCategory("Contact");

            Assert.Equal("Please Select Contact Fields", fields.HeaderText);
            Assert.Equal(new[] { "Full Name", "Email Address", "Mobile Number" },
                fields.CurrentFields.Where(f => f.IsSelected).Select(f => f.Name));
        }

        [Fact]
        public void SelectedFieldsLeaveOutACategoryWithNoneAndResetUnticksOnlyTheShownOne()
        {
            FieldCategoryViewModel fields = new FieldCategoryViewModel();
            fields.ShowCategory("Notes");
            // Reset unticks only the category being shown, here Notes; Mail and Task keep their
            // default ticks.
            fields.ResetCommand.Execute(null);

            // The result maps each category to its ticked field names. A category with nothing
            // ticked is left out rather than given an empty list, so Notes is absent after the
            // reset.
            var selected = fields.GetSelectedDuplicateFields();

            Assert.DoesNotContain("Notes", selected.Keys);
            Assert.Equal(new[] { "Subject", "Mail Body" }, selected["Mail"]);
            Assert.Equal(new[] { "Subject", "Start Date", "Due Date" }, selected["Task"]);
        }
    }
}
