/*
 * The folder tree page: ViewPageViewModel over store files made with the mail storage stand-in,
 * and the tick cascade of SourceNode that the page's selection dictionary rests on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using PstRemover.Models;
using PstRemover.ViewModels;
using Xunit;

namespace PstRemover.Tests
{
    public class ViewPageTests
    {
        private static OstPstFile MakeStore(string directory, string fileName, string topFolder, params (string Folder, string? Sub, int Items)[] folders)
        {
            string path = Path.Combine(directory, fileName);
            using (PersonalStorage storage = PersonalStorage.Create(path, FileFormatVersion.Unicode))
            {
                FolderInfo top = storage.RootFolder.AddSubFolder(topFolder);
                foreach ((string folderName, string? subName, int items) in folders)
                {
                    // Reusing a folder by name lets ("Inbox", null, 2) and ("Inbox", "Archive", 1)
                    // share one Inbox. AddSubFolder alone would throw on the second tuple.
                    FolderInfo folder = top.GetSubFolder(folderName) ?? top.AddSubFolder(folderName);
                    FolderInfo target = subName == null ? folder : folder.AddSubFolder(subName);
                    for (int i = 0; i < items; i++)
                    {
                        target.AddMessage(new MapiMessage { Subject = "Item " + i });
                    }
                }
            }
            return new OstPstFile { FileName = fileName, Path = path, IsSelected = true };
        }

        [Fact]
        public void ShowsOneNodePerFileWithCountsAndRecordsUnticks()
        {
            string directory = Directory.CreateTempSubdirectory().FullName;
            // a.pst holds IPM_SUBTREE, which contains Inbox with 2 messages (and Archive under it
            // with 1) and Sent Items with 0. b.ost holds Calendar, which contains Work with 3
            // messages.
            OstPstFile pst = MakeStore(directory, "a.pst", "IPM_SUBTREE", ("Inbox", null, 2), ("Inbox", "Archive", 1), ("Sent Items", null, 0));
            OstPstFile ost = MakeStore(directory, "b.ost", "Calendar", ("Work", null, 3));
            Dictionary<string, bool> selection = new Dictionary<string, bool>();

            ViewPageViewModel page = new ViewPageViewModel(new List<OstPstFile> { pst, ost }, selection);

            // A single root node holds one child per file, in the order of the list.
            SourceNode root = Assert.Single(page.Nodes);
            Assert.Equal(new[] { "a.pst", "b.ost" }, root.Children.Select(n => n.Name));
            SourceNode pstNode = root.Children[0];
            // For a.pst the IPM_SUBTREE level is not shown, and its subfolders appear directly
            // with their own message counts; Archive's 1 is not added to Inbox's 2.
            Assert.Equal(new[] { "Inbox (2)", "Sent Items (0)" }, pstNode.Children.Select(n => n.DisplayNameWithCount));
            SourceNode inbox = pstNode.Children[0];
            Assert.Equal("Archive (1)", Assert.Single(inbox.Children).DisplayNameWithCount);
            // For b.ost the top folder Calendar is itself shown. Its count is 0 because its 3
            // messages sit in Work.
            Assert.Equal("Calendar (0)", Assert.Single(root.Children[1].Children).DisplayNameWithCount);

            // A selection key is the file path followed by the folder path from the top folder,
            // joined with backslashes. IPM_SUBTREE is part of the key even though its node is
            // hidden. Every folder is recorded as ticked on load.
            string inboxKey = pst.Path + "\\IPM_SUBTREE\\Inbox";
            Assert.True(selection[inboxKey]);
            // Unticking Inbox cascades to Archive and records both as false. The sibling Sent
            // Items keeps true.
            inbox.IsSelected = false;

            Assert.False(selection[inboxKey]);
            Assert.False(selection[inboxKey + "\\Archive"]);
            Assert.True(selection[pst.Path + "\\IPM_SUBTREE\\Sent Items"]);
        }

        [Fact]
        public void TickCascadesToEveryNodeBelowParentFirst()
        {
            // The nodes are built already ticked and get their callbacks only afterwards, so
            // construction records nothing in the order list.
            SourceNode grandChild = new SourceNode { Name = "Archive", IsSelected = true };
            SourceNode child = new SourceNode { Name = "Inbox", IsSelected = true, Children = { grandChild } };
            SourceNode parent = new SourceNode { Name = "a.pst", IsSelected = true, Children = { child } };
            List<string> order = new List<string>();
            foreach (SourceNode node in new[] { parent, child, grandChild })
            {
                node.SelectionChanged = (changed, isSelected) => order.Add(changed.Name + "=" + isSelected);
            }

            // Each change reports the node itself before its children, parent first and
            // depth-first, in both directions. That gives six entries for the untick and re-tick.
            parent.IsSelected = false;
            parent.IsSelected = true;

            Assert.Equal(new[] { "a.pst=False", "Inbox=False", "Archive=False", "a.pst=True", "Inbox=True", "Archive=True" }, order);
        }
    }
}
