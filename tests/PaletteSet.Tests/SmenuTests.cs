/*
 * These tests host a real Smenu control in a form and point it at a small Smenu.xml, written to a
 * fresh temporary directory that is made the current directory. Right-clicks, menu choices,
 * double-clicks and key presses go through the control's protected On methods. Ui.OnDialogs
 * answers the dialogs and alerts these actions open, so no test waits for a user. Each test checks
 * the node Tags in the tree and the Tags saved back to the file. Parallel runs are disabled
 * because the current directory, Console.Out and the open forms are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PaletteSet.Tests
{
    /// <summary>
    /// Each test runs a real Smenu on its own Smenu.xml in a fresh working directory.
    /// </summary>
    public class SmenuTests : IDisposable
    {
        private const string Menu =
            "<SMenu>" +
            "<常用命令 Tag=\"@ReadOnly\"><直线 Tag=\"LINE\" /></常用命令>" +
            "<自定义命令 Tag=\"@User\">" +
            "<绘图 Tag=\"@TreePoint\"><多段线 Tag=\"PLINE\" /><圆弧 Tag=\"ARC\" /></绘图>" +
            "<标注 Tag=\"@TreePoint\"><线性 Tag=\"DIMLINEAR\" /></标注>" +
            "<编辑 Tag=\"@TreePoint\"><未加入命令 Tag=\"@Uninitialize\" /></编辑>" +
            "</自定义命令></SMenu>";

        /// <summary>
        /// This is read when the field is initialized, before the constructor changes directory, so
        /// Dispose can switch back before it deletes the temporary one.
        /// </summary>
        private readonly string startDirectory = Directory.GetCurrentDirectory();
        private readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Form host = new Form();
        private Smenu smenu;
        private TreeView tree;

        public SmenuTests()
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "Smenu.xml"), Menu);
            // Smenu is never given a path, so it finds Smenu.xml through the current directory.
            // The file must therefore be written here before any Smenu is created.
            Directory.SetCurrentDirectory(directory);
        }

        public void Dispose()
        {
            // Disposing the host also disposes every Smenu that Open added to it.
            host.Dispose();
            Directory.SetCurrentDirectory(startDirectory);
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Open can run twice in one test, and then smenu and tree refer to the newest control.
        /// ExpandAll gives nested nodes real bounds, which RightClick needs to hit them.
        /// </summary>
        private void Open()
        {
            smenu = new Smenu { Dock = DockStyle.Fill };
            host.Controls.Add(smenu);
            host.Show();
            tree = Ui.Field<TreeView>(smenu, "treeView1");
            tree.ExpandAll();
        }

        /// <summary>
        /// The walk matches one text per level. It gives null as soon as a level has no match, or
        /// when the path is empty. It throws if two siblings share a text.
        /// </summary>
        private TreeNode Node(params string[] path)
        {
            TreeNodeCollection nodes = tree.Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                node = nodes.Cast<TreeNode>().SingleOrDefault(n => n.Text == text);
                if (node == null)
                {
                    return null;
                }
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>The Tag that Smenu.xml holds for the element at this path, or null.</summary>
        private string Saved(params string[] path)
        {
            // The file is reloaded on every call, so the result shows what Smenu wrote to disk,
            // not what the tree holds. A missing element at any level turns into null through the
            // ?. chain.
            XElement element = XDocument.Load(Path.Combine(directory, "Smenu.xml")).Root;
            foreach (string text in path)
            {
                element = element?.Element(text);
            }
            return (string)element?.Attribute("Tag");
        }

        private void RightClick(TreeNode node)
        {
            // The point lies two pixels inside the node's bounds, so a hit test on the tree finds
            // that node. Raising OnMouseDown runs the plug-in's own handler, which selects the
            // node and enables the menu items.
            Ui.Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0));
        }

        private void Choose(string item)
        {
            // Mono's PerformClick raises no ItemClicked on the menu, so the menu raises it itself.
            ToolStripMenuItem menuItem = Ui.Field<ToolStripMenuItem>(smenu, item);
            // The test fails here if the item is disabled, so a test can only choose what a user
            // could click.
            Assert.True(menuItem.Enabled);
            Ui.Raise(Ui.Field<ContextMenuStrip>(smenu, "contextMenuStrip1"), "OnItemClicked", new ToolStripItemClickedEventArgs(menuItem));
        }

        private void DoubleClick(TreeNode node)
        {
            // A real double-click selects the node first, so the selection is set before the event
            // is raised.
            tree.SelectedNode = node;
            Ui.Raise(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0));
        }

        /// <summary>
        /// The stub editor writes the command line to standard output. The finally block restores
        /// the old writer even when the action throws.
        /// </summary>
        private static string CommandLine(Action action)
        {
            TextWriter output = Console.Out;
            StringWriter line = new StringWriter();
            Console.SetOut(line);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
            }
            return line.ToString();
        }

        [Fact]
        public void SmenuCommandShowsOnePaletteWithTheShippedMenu()
        {
            // The test menu is overwritten with the Smenu.xml that ships next to the test
            // assembly.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Smenu.xml"), Path.Combine(directory, "Smenu.xml"), true);
            Smenu command = new Smenu();
            command.AddPalette();
            command.AddPalette();
            // Two AddPalette calls, yet Single requires exactly one open form holding a Smenu. A
            // second call must therefore reuse the first palette.
            Form palette = Application.OpenForms.Cast<Form>().Single(f => f.Controls.OfType<Smenu>().Any());
            try
            {
                Assert.True(palette.Visible);
                tree = Ui.Field<TreeView>(palette.Controls.OfType<Smenu>().Single(), "treeView1");
                Assert.Equal(new[] { "常用命令", "自定义命令" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
            finally
            {
                // The palette is closed even when an assertion fails, so it doesn't stay in
                // OpenForms, where OnDialogs and later Single calls would find it.
                palette.Close();
            }
        }

        [Fact]
        public void LoadsNestedNodesWithTags_AndAlertsWithoutFile()
        {
            Open();
            Assert.Equal("@ReadOnly", Node("常用命令").Tag);
            Assert.Equal("LINE", Node("常用命令", "直线").Tag);
            Assert.Equal("PLINE", Node("自定义命令", "绘图", "多段线").Tag);

            File.Delete(Path.Combine(directory, "Smenu.xml"));
            List<Form> alerts = new List<Form>();
            // Without the file, constructing Smenu shows one alert, which this step closes while
            // the constructor waits.
            Ui.OnDialogs(Ui.Dismiss(alerts));
            Smenu empty = new Smenu();
            Assert.Single(alerts);
            Assert.Empty(Ui.Field<TreeView>(empty, "treeView1").Nodes);
        }

        [Fact]
        public void AddGroupGetsPlaceholderChild()
        {
            Open();
            RightClick(Node("自定义命令"));
            // Choosing AddCommandTeam on the user root adds a @TreePoint group. The group gets an
            // @Uninitialize placeholder child, both in the tree and in the file.
            Ui.OnDialogs(Ui.Enter("修改", null));
            Choose("AddCommandTeam");
            Assert.Equal("@TreePoint", Node("自定义命令", "修改").Tag);
            Assert.Equal("@Uninitialize", Node("自定义命令", "修改", "未加入命令").Tag);
            Assert.Equal("@Uninitialize", Saved("自定义命令", "修改", "未加入命令"));
        }

        [Fact]
        public void AddCommandIsSaved_AndInvalidNameIsUndone()
        {
            Open();
            RightClick(Node("自定义命令", "绘图"));
            Ui.OnDialogs(Ui.Enter("矩形", "RECTANG"));
            Choose("AddCommand");
            Assert.Equal("RECTANG", Node("自定义命令", "绘图", "矩形").Tag);
            Assert.Equal("RECTANG", Saved("自定义命令", "绘图", "矩形"));

            // The file is read before an invalid add so it can be compared later.
            string saved = File.ReadAllText(Path.Combine(directory, "Smenu.xml"));
            List<Form> alerts = new List<Form>();
            string atAlert = null;
            // A name with a space is rejected with an alert. The alert step copies the file the
            // moment the alert opens, which proves nothing was written before it.
            Ui.OnDialogs(Ui.Enter("多 段线", "PLINE"), f => { atAlert = File.ReadAllText(Path.Combine(directory, "Smenu.xml")); Ui.Dismiss(alerts)(f); });
            Choose("AddCommand");
            Assert.Single(alerts);
            Assert.Equal(saved, atAlert);
            // The group still has three children: 多段线, 圆弧 and 矩形, the last added above.
            Assert.Equal(3, Node("自定义命令", "绘图").Nodes.Count);
            Assert.Equal(saved, File.ReadAllText(Path.Combine(directory, "Smenu.xml")));
        }

        [Fact]
        public void ChangeRenamesCommandAndGroup()
        {
            Open();
            RightClick(Node("自定义命令", "绘图", "多段线"));
            Ui.OnDialogs(Ui.Enter("圆", "CIRCLE"));
            Choose("ChangeCommand");
            Assert.Equal("CIRCLE", Node("自定义命令", "绘图", "圆").Tag);

            RightClick(Node("自定义命令", "绘图"));
            Ui.OnDialogs(Ui.Enter("图形", null));
            Choose("ChangeCommand");
            Assert.Equal("@TreePoint", Node("自定义命令", "图形").Tag);
            // After the group is renamed, its children are saved under the new name and the old
            // element is gone.
            Assert.Equal("CIRCLE", Saved("自定义命令", "图形", "圆"));
            Assert.Null(Saved("自定义命令", "绘图"));
        }

        [Fact]
        public void RemoveTakesCommandOut_AndItsGroupWhenLast_ButNeverTheUserNode()
        {
            Open();
            RightClick(Node("自定义命令", "绘图", "多段线"));
            Choose("RemoveCommand");
            Assert.Null(Node("自定义命令", "绘图", "多段线"));
            Assert.Null(Saved("自定义命令", "绘图", "多段线"));
            // Removing one command leaves its siblings saved.
            Assert.Equal("ARC", Saved("自定义命令", "绘图", "圆弧"));

            RightClick(Node("自定义命令", "标注", "线性"));
            Choose("RemoveCommand");
            // Removing a group's last command removes the group as well.
            Assert.Null(Node("自定义命令", "标注"));
            Assert.Null(Saved("自定义命令", "标注"));

            // The file is rewritten so the user root holds only a command. The second Open reloads
            // it into a new Smenu.
            File.WriteAllText(Path.Combine(directory, "Smenu.xml"), "<SMenu><自定义命令 Tag=\"@User\"><测量 Tag=\"DIST\" /></自定义命令></SMenu>");
            Open();
            RightClick(Node("自定义命令", "测量"));
            Choose("RemoveCommand");
            Assert.Empty(Node("自定义命令").Nodes);
            // Emptying the user root keeps the root and its @User tag.
            Assert.Equal("@User", Saved("自定义命令"));
        }

        [Fact]
        public void DoubleClickSendsCommandToCommandLine()
        {
            Open();
            // The expected text is two Ctrl+C characters, then the node's Tag, then a carriage
            // return.
            Assert.Equal("\u0003\u0003LINE\r", CommandLine(() => DoubleClick(Node("常用命令", "直线"))));
        }

        [Fact]
        public void DoubleClickOnPlaceholderEditsAndSavesIt_OrKeepsItOnInvalidName()
        {
            Open();
            Ui.OnDialogs(Ui.Enter("圆 弧", "ARC"), Ui.Dismiss(new List<Form>()));
            DoubleClick(Node("自定义命令", "编辑", "未加入命令"));
            // When the name is invalid, the placeholder keeps its text and its @Uninitialize tag.
            Assert.Equal("@Uninitialize", Node("自定义命令", "编辑", "未加入命令").Tag);

            Ui.OnDialogs(Ui.Enter("圆", "CIRCLE"));
            // A valid name replaces the placeholder with a command node, and the change is saved.
            DoubleClick(Node("自定义命令", "编辑", "未加入命令"));
            Assert.Equal("CIRCLE", Node("自定义命令", "编辑", "圆").Tag);
            Assert.Equal("CIRCLE", Saved("自定义命令", "编辑", "圆"));
        }

        [Fact]
        public void EscapeSendsOneCtrlC()
        {
            Open();
            Assert.Equal("\u0003", CommandLine(() => Ui.Raise(tree, "OnKeyUp", new KeyEventArgs(Keys.Escape))));
        }

        /// <summary>
        /// The result is one digit per item, in the order AddCommandTeam, AddCommand,
        /// ChangeCommand, RemoveCommand, with 1 for enabled. For example, "1110" for a group means
        /// it can take a new group, take a new command and be changed, but not be removed.
        /// </summary>
        private string MenuState(TreeNode node)
        {
            RightClick(node);
            return string.Concat(new[] { "AddCommandTeam", "AddCommand", "ChangeCommand", "RemoveCommand" }
                .Select(item => Ui.Field<ToolStripMenuItem>(smenu, item).Enabled ? "1" : "0"));
        }

        [Fact]
        public void RightClickEnablesItemsByRole()
        {
            Open();
            Assert.Equal("0000", MenuState(Node("常用命令")));
            Assert.Equal("0000", MenuState(Node("常用命令", "直线")));
            Assert.Equal("1100", MenuState(Node("自定义命令")));
            Assert.Equal("0011", MenuState(Node("自定义命令", "绘图", "多段线")));
            Assert.Equal("1110", MenuState(Node("自定义命令", "绘图")));
            // A group node carries the shared context menu.
            Assert.Same(Ui.Field<ContextMenuStrip>(smenu, "contextMenuStrip1"), Node("自定义命令", "绘图").ContextMenuStrip);

            // The test expects this right-click near the tree's bottom edge to hit no node and
            // clear the selection.
            Ui.Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, tree.Height - 5, 0));
            Assert.Null(tree.SelectedNode);
        }
    }
}
