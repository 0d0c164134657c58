using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GongSolutions.Shell;
using SylaNex;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>
    /// The shell tree list control in a form, over a folder made for each test: A (Sub/, a1.txt, a2.txt, a3.txt),
    /// B (b.txt) and a hidden file.
    /// </summary>
    public class ShellTreeListTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "stl-" + Guid.NewGuid().ToString("N"));
        FormHost<Form> _host;
        Genie_ShellTreeList _control;
        TriStateCheckBoxesListView _list;

        public ShellTreeListTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "A", "Sub"));
            Directory.CreateDirectory(Path.Combine(_dir, "B"));
            Write("A/a1.txt", 3000, 2021);
            Write("A/a2.txt", 10, 2023);
            Write("A/a3.txt", 500, 2020);
            Write("B/b.txt", 5, 2020);
            Write(".hidden.txt", 5, 2020);
        }

        void Write(string name, int size, int year)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, new string('x', size));
            File.SetLastWriteTime(path, new DateTime(year, 1, 1));
        }

        void Show()
        {
            _host?.Dispose();
            _host = new FormHost<Form>(() =>
            {
                var form = new Form { Width = 800, Height = 500 };
                _control = new Genie_ShellTreeList(Color.White, Color.Black, Color.Gray, false, null, Path.GetTempPath(),
                    new List<string>(), 96, new TriStateCheckBoxesListView.TimeFormat()) { Dock = DockStyle.Fill };
                form.Controls.Add(_control);
                return form;
            });
            _list = _host.Get(f => FormHost<Form>.AllControls(f).OfType<TriStateCheckBoxesListView>().First());
        }

        public void Dispose()
        {
            _host?.Dispose();
            Directory.Delete(_dir, true);
        }

        /// <summary>The tree node of a folder, reached from Computer and the root drive as a user expands them.</summary>
        TreeNode Node(string folder)
        {
            return _host.Get(f =>
            {
                TreeNode node = _control.shellTreeView1.m_TreeView.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Computer");
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().First(n => n.Name == "/");
                foreach (string part in folder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    node.Expand();
                    node = node.Nodes.Cast<TreeNode>().First(n => n.Name == Path.Combine(node.Name, part));
                }
                return node;
            });
        }

        List<string> Open(string folder, string expectedFirst)
        {
            TreeNode node = Node(folder);
            _host.Do(f => _control.shellTreeView1.m_TreeView.SelectedNode = node);
            Assert.True(_host.WaitFor(f => _list.Items.Count > 0 && _list.Items[0].Text == expectedFirst));
            return Names();
        }

        List<string> Names()
        {
            return _host.Get(f => _list.Items.Cast<ListViewItem>().Select(i => i.Text).ToList());
        }

        static void Press(Control control, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>Space on a tree node or on a list item changes its check, as a click on its box does.</summary>
        void Toggle(TreeNode node)
        {
            _host.Do(f => { _control.shellTreeView1.m_TreeView.SelectedNode = node; Press(_control.shellTreeView1.m_TreeView, Keys.Space); });
        }

        void ToggleItem(string name)
        {
            _host.Do(f => { _list.FocusedItem = _list.Items.Cast<ListViewItem>().First(i => i.Text == name); Press(_list, Keys.Space); });
        }

        List<string> Query()
        {
            List<string> result = null;
            _host.Do(f =>
            {
                _control.SelectionEnumFinished += (s, e) => result = e.Selection;
                _control.QuerySelectedPaths();
            });
            return result;
        }

        [Fact]
        public void ExpandingAFolderListsItsFoldersThenFilesWithDateAndSize()
        {
            Show();
            Open(Path.Combine(_dir, "A"), "Sub");
            var rows = _host.Get(f => _list.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToList());
            Assert.Equal(new[] { "Sub", "a1.txt", "a2.txt", "a3.txt" }, rows.Select(r => r.Split('|')[0]));
            Assert.Equal(new DateTime(2021, 1, 1).ToString("g") + "|3 KB", rows[1].Substring(rows[1].IndexOf('|') + 1));
        }

        [Fact]
        public void ColumnClicksSortByNameDateAndSizeBothWaysFoldersFirst()
        {
            Show();
            Open(Path.Combine(_dir, "A"), "Sub");
            var order = new List<string>();
            foreach (int column in new[] { 2, 2, 1, 1, 0, 0 })
            {
                _host.Do(f => typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_list, new object[] { new ColumnClickEventArgs(column) }));
                order.Add(string.Join(" ", Names()));
            }
            Assert.Equal(new[]
            {
                "Sub a2.txt a3.txt a1.txt", "Sub a1.txt a3.txt a2.txt",
                "Sub a3.txt a1.txt a2.txt", "Sub a2.txt a1.txt a3.txt",
                "Sub a1.txt a2.txt a3.txt", "Sub a3.txt a2.txt a1.txt",
            }, order);
        }

        [Fact]
        public void CheckingAFolderChecksItsFilesAndHalfChecksItsParentAndAFileFlowsBack()
        {
            Show();
            Open(Path.Combine(_dir, "A"), "Sub");
            TreeNode a = Node(Path.Combine(_dir, "A")), parent = Node(_dir);
            Genie_ShellTreeList.ItemCheckChangedEventArgs changed = null;
            _host.Do(f => _control.ItemCheckChanged += (s, e) => changed = e);
            Toggle(a);
            Assert.Equal(Path.Combine(_dir, "A") + " Checked", changed.Item.FileSystemPath + " " + changed.Action);
            Assert.True(_host.WaitFor(f => _list.Items.Cast<ListViewItem>().All(i => i.ImageIndex == (int)CheckState.Checked)));
            Assert.Equal((int)CheckState.Indeterminate, _host.Get(f => parent.ImageIndex));

            ToggleItem("a2.txt");
            Assert.Equal((int)CheckState.Indeterminate, _host.Get(f => a.ImageIndex));
            ToggleItem("a2.txt");
            Assert.Equal((int)CheckState.Checked, _host.Get(f => a.ImageIndex));
        }

        [Fact]
        public void QueryReturnsExactlyTheCheckedPaths()
        {
            Show();
            Open(Path.Combine(_dir, "A"), "Sub");
            ToggleItem("a1.txt");
            Toggle(Node(Path.Combine(_dir, "B")));
            Assert.Equal(new[] { Path.Combine(_dir, "A", "a1.txt"), Path.Combine(_dir, "B") }, Query());
        }

        [Fact]
        public void SavedSelectionLoadsBackInANewControl()
        {
            string file = Path.Combine(_dir, "selection.txt");
            Show();
            Open(Path.Combine(_dir, "A"), "Sub");
            ToggleItem("a3.txt");
            Toggle(Node(Path.Combine(_dir, "B")));
            List<string> saved = Query();
            _host.Do(f => _control.SaveSelection(file));

            Show();
            int loaded = -1;
            _host.Do(f =>
            {
                _control.LoadSaveSelectionFinished += (s, e) => loaded = e.SelectionCount;
                _control.LoadSelection(file);
            });
            Assert.True(_host.WaitFor(f => loaded == 2));
            Assert.Equal(saved, Query());
            Open(Path.Combine(_dir, "A"), "Sub");
            Assert.Equal(new[] { "a3.txt" }, _host.Get(f => _list.Items.Cast<ListViewItem>().Where(i => i.ImageIndex == (int)CheckState.Checked).Select(i => i.Text).ToList()));
        }

        [Fact]
        public void LoadAllSelectionsDisablesTheControlUntilLoadedEvenWithNoListener()
        {
            string file = Path.Combine(_dir, "selection.txt");
            File.WriteAllText(file, Path.Combine(_dir, "B") + Environment.NewLine);
            Show();
            Assert.True(_host.Get(f => _control.LoadAllSelections(file, Path.Combine(_dir, "none.xml"), false) && !_control.Enabled));
            Assert.True(_host.WaitFor(f => _control.Enabled));
            Assert.Equal(new[] { Path.Combine(_dir, "B") }, Query());
        }

        [Fact]
        public void SetNodeInActionStateUnchecksTheNodeTheUserChecked()
        {
            Show();
            TreeNode b = Node(Path.Combine(_dir, "B"));
            Toggle(b);
            _host.Do(f => _control.SetNodeInActionState(false, Path.Combine(_dir, "B")));
            Assert.Equal((int)CheckState.Unchecked, _host.Get(f => b.ImageIndex));
            Assert.Empty(Query());
        }

        [Fact]
        public void RefreshSelectionListsAFolderMadeSince()
        {
            Show();
            Open(Path.Combine(_dir, "A"), "Sub");
            Directory.CreateDirectory(Path.Combine(_dir, "A", "New"));
            _host.Do(f => _control.RefreshSelection());
            Assert.True(_host.WaitFor(f => _list.Items.Cast<ListViewItem>().Any(i => i.Text == "New")));
        }

        [Fact]
        public void AHiddenFileShowsOnlyWithForceShowHidden()
        {
            Show();
            Assert.DoesNotContain(".hidden.txt", Open(_dir, "A"));
            _host.Do(f => _control.ForceShowHidden = true);
            Assert.True(_host.WaitFor(f => _list.Items.Cast<ListViewItem>().Any(i => i.Text == ".hidden.txt")));
        }

        [Fact]
        public void ApplyThemeColorsKeepsTheOwnerDrawnHeaderOwnerDrawn()
        {
            Show();
            _host.Do(f => { _list.OwnerDraw = true; _control.ApplyThemeColors(Color.Black, Color.White, Color.DimGray, true); });
            Assert.True(_host.Get(f => _list.OwnerDraw && _list._headerBackColor == Color.DimGray));
        }

        [Fact]
        public void APreventedRootFolderCannotBeChecked()
        {
            Show();
            TreeNode computer = _host.Get(f => _control.shellTreeView1.m_TreeView.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Computer"));
            Assert.True(_host.Get(f => _control.PreventRootFolder(Genie_ShellTreeList.SpecialRootNodes.Computer)));
            Toggle(computer);
            Assert.Equal((int)CheckState.Unchecked, _host.Get(f => computer.ImageIndex));
            _host.Do(f => _control.DisablePreventionList());
            Toggle(computer);
            Assert.Equal((int)CheckState.Checked, _host.Get(f => computer.ImageIndex));
        }
    }
}
