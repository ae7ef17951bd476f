/*
 * The summary page's option rules: the two comparison modes, the date filter and its two modes,
 * and the folder name box that only the move-to-folder actions enable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PstRemover.Models;
using PstRemover.ViewModels;
using SelvaDex.Models;
using Xunit;

namespace PstRemover.Tests
{
    public class SummaryViewModelTests
    {
        /// <summary>
        /// An empty file list and tree, the temp folder, two false flags and within-folder scope
        /// are enough to build the view model without reading any store.
        /// </summary>
        private static SummaryViewModel MakeSummary()
        {
            return new SummaryViewModel(new List<OstPstFile>(), new ObservableCollection<SourceNode>(),
                Path.GetTempPath(), false, false, DuplicateScope.WithinFolder);
        }

        [Fact]
        public void ComparisonModesClearEachOther()
        {
            SummaryViewModel summary = MakeSummary();
            // General criteria is on by default. Switching skip-duplicates on turns it off, and
            // switching it back on clears skip-duplicates, so the two never stay on together.
            Assert.True(summary.IsGeneralCriteriaChecked);

            summary.IsSkipDuplicateItems = true;
            Assert.False(summary.IsGeneralCriteriaChecked);

            summary.IsGeneralCriteriaChecked = true;
            Assert.False(summary.IsSkipDuplicateItems);
        }

        [Fact]
        public void DateFilterPicksARangeModeAndClearsBothWhenOff()
        {
            SummaryViewModel summary = MakeSummary();

            // Turning the filter on with no mode picked chooses the specific date range. Picking
            // predefined time afterwards clears the range.
            summary.IsDateFilterEnabled = true;
            Assert.True(summary.IsSpecifyDateRangeActive);

            summary.IsPredefinedTimeActive = true;
            Assert.False(summary.IsSpecifyDateRangeActive);

            // Turning the filter off clears both modes. A mode set while the filter is off
            // survives turning it on again: predefined stays on, and the range is not picked over
            // it.
            summary.IsDateFilterEnabled = false;
            Assert.False(summary.IsPredefinedTimeActive);
            Assert.False(summary.IsSpecifyDateRangeActive);

            summary.IsPredefinedTimeActive = true;
            summary.IsDateFilterEnabled = true;
            Assert.True(summary.IsPredefinedTimeActive);
            Assert.False(summary.IsSpecifyDateRangeActive);
        }

        [Fact]
        public void FolderNameEnabledOnlyForMoveToFolderActionsAndRaisedOnChange()
        {
            SummaryViewModel summary = MakeSummary();
            int raised = 0;
            summary.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(SummaryViewModel.IsFolderNameEnabled))
                    raised++;
            };

            // Where is lazy, so ToArray drives the loop. It assigns each action name to
            // SelectedAction in enum order and reads IsFolderNameEnabled straight after each
            // assignment.
            string[] enabled = Enum.GetNames<DuplicateAction>().Where(action =>
            {
                summary.SelectedAction = action;
                return summary.IsFolderNameEnabled;
            }).ToArray();

            Assert.Equal(new[] { "MoveDuplicateToSelectedFolderKeepOne", "MoveAllDuplicatesToSelectedFolder" }, enabled);
            // The count must equal the number of action names, eleven, which means one
            // notification for every assignment, including those where the flag stays false.
            Assert.Equal(Enum.GetNames<DuplicateAction>().Length, raised);
        }
    }
}
