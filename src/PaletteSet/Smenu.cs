/*
 * A user control that shows a tree of quick commands inside an AutoCAD palette set and lets the
 * user run and edit them. The constructor fills the tree from Smenu.xml, and the Smenu command
 * creates the palette set once and hosts a fresh instance of this control. A right-click selects a
 * node and enables context-menu items according to its position and tag. Each menu action opens
 * AddCommandDialog, changes the tree and calls SaveXml to rewrite the whole file; if writing
 * fails, it undoes the change and saves again. Double-clicking a leaf types its tag into the
 * command line. Tags act as markers: "@ReadOnly" on a top-level node locks its subtree, "@User"
 * marks a node that accepts additions but cannot be changed or removed, "@TreePoint" marks a group
 * and "@Uninitialize" an unset placeholder command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;

namespace PaletteSet
{
    public class Smenu : UserControl
    {
        /// <summary>
        /// Created on the first run of the command and kept, so later runs only make it visible
        /// again instead of building a second palette set.
        /// </summary>
        private Autodesk.AutoCAD.Windows.PaletteSet palSet;
        private System.ComponentModel.IContainer components;
        private TreeView treeView1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem AddCommand;
        private ToolStripMenuItem RemoveCommand;
        private ToolStripMenuItem ChangeCommand;
        private ToolStripMenuItem AddCommandTeam;
        private ToolStripSeparator toolStripSeparator1;

        /// <summary>
        /// Any failure to read or parse the file, including a missing file, shows one alert instead
        /// of throwing out of the constructor.
        /// </summary>
        public Smenu()
        {
            InitializeComponent();
            TreeExXML.TreeExXMLCls treeCaller = new TreeExXML.TreeExXMLCls();
            try 
            {
                 // The path depends on the process's current directory, not on the assembly
                 // location; SaveXml writes to the same place.
                 treeCaller.XMLToTree(Directory.GetCurrentDirectory() + "\\Smenu.xml", treeView1, "SMenu");                          
            }
            catch
            {
                 Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("读取菜单配置失败！");
            }   
        }

        [CommandMethod("Smenu")]
        public void AddPalette()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            try 
            {
                if (palSet == null)
                {
                    palSet = new Autodesk.AutoCAD.Windows.PaletteSet("ZDM 辅助设计软件");
                    palSet.Style = PaletteSetStyles.NameEditable;
                    palSet.Style |= PaletteSetStyles.ShowAutoHideButton;
                    palSet.Style |= PaletteSetStyles.ShowPropertiesMenu;
                    palSet.Style |= PaletteSetStyles.ShowCloseButton;
                    palSet.Visible = true;
                    palSet.MinimumSize = new System.Drawing.Size(180, 520);
                    // The hosted control is a new Smenu that loads the XML in its own constructor;
                    // the tree of the instance running this command is not the one shown.
                    UserControl Sancel_uc = new Smenu();
                    palSet.Add("ZDM", Sancel_uc);
                }
                else
                {
                    palSet.Visible = true;
                }
            }
            catch
            {
                ed.WriteMessage("创建面板集错误");
            }
        }

        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X,e.Y);
                TreeNode tNode = treeView1.GetNodeAt(p);
                treeView1.SelectedNode = tNode;
                if (tNode != null)
                {
                    RemoveCommand.Enabled = true;
                    AddCommand.Enabled = true;
                    AddCommandTeam.Enabled = true;
                    ChangeCommand.Enabled = true;
                    TreeNode tTopNode = TopLevelNode(tNode);
                    if ((string)tTopNode.Tag == "@ReadOnly")
                    {
                        RemoveCommand.Enabled = false;
                        AddCommand.Enabled = false;
                        AddCommandTeam.Enabled = false;
                        ChangeCommand.Enabled = false;
                    }
                    else if ((string)tNode.Tag == "@User")
                    {
                        RemoveCommand.Enabled = false;
                        ChangeCommand.Enabled = false;
                    }
                    else if (tNode.Nodes.Count == 0)
                    {
                        AddCommand.Enabled = false;
                        AddCommandTeam.Enabled = false;
                    }
                    else
                    {
                        RemoveCommand.Enabled = false;                        
                    }
                    // The tree shows a node's own ContextMenuStrip when that node is
                    // right-clicked, so assigning it here makes the menu appear for this node.
                    tNode.ContextMenuStrip = contextMenuStrip1;
                }               
            }
        }

        /// <summary>
        /// Acts on the selected node, which the clicks have just set. A placeholder opens the edit
        /// dialog, any other leaf runs its command, and a node with children does nothing here.
        /// </summary>
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {            
            if ((string)treeView1.SelectedNode.Tag == "@Uninitialize")
            {
                // An empty tag is passed instead of "@Uninitialize", so the dialog's TempTag is
                // empty; the rollback below therefore writes the marker back literally.
                AddCommandDialog templateDialog = new AddCommandDialog(treeView1.SelectedNode.Text, "", "修改快捷命令");
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(templateDialog);
                if (templateDialog.Accept == true)
                {
                    treeView1.SelectedNode.Tag = templateDialog.Command;
                    treeView1.SelectedNode.Text = templateDialog.CommandName;
                    try
                    {
                        SaveXml();
                    }
                    catch
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("菜单创建失败！\n菜单配置文件中可能存在不合法字符。");
                        // Puts the placeholder back, then saves again so the file matches the
                        // restored tree.
                        treeView1.SelectedNode.Text = templateDialog.TempText;
                        treeView1.SelectedNode.Tag = "@Uninitialize";
                        SaveXml();
                    }
                }

            }
            else if (treeView1.SelectedNode.Nodes.Count == 0)
            {
                // Sends two cancel characters (code 3, as typed by Ctrl+C) to end any running
                // command, then the tag text, then a carriage return (code 13) to submit it. For
                // example, a tag of "LINE" starts the LINE command as if it had been typed.
                char pressCtrlC = Convert.ToChar(3);
                Autodesk.AutoCAD.Internal.Utils.WriteToCommandLine(
                                            pressCtrlC.ToString() + pressCtrlC.ToString());
                Autodesk.AutoCAD.Internal.Utils.WriteToCommandLine((string)treeView1.SelectedNode.Tag);
                Autodesk.AutoCAD.Internal.Utils.WriteToCommandLine(Convert.ToChar(13).ToString());
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == RemoveCommand)
            {
                // Removing the last child also removes its parent, so no empty group is left
                // behind. The "@User" node itself is never removed.
                if(treeView1.SelectedNode.Parent.Nodes.Count == 1 && (string)treeView1.SelectedNode.Parent.Tag != "@User")
                {
                    treeView1.SelectedNode.Parent.Remove();
                }
                else
                {
                	treeView1.SelectedNode.Remove();
                }
                SaveXml();
            }
            else if (e.ClickedItem == AddCommand)
            {   
               // The new command becomes a child of the selected node; the menu rules offer this
               // only on a node with children or on a "@User" node.
               AddCommandDialog templateDialog = new AddCommandDialog("添加快捷命令");
               Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(templateDialog);
               if (templateDialog.Accept == true)
               {
                    TreeNode newTNode = new TreeNode(templateDialog.CommandName);
                    newTNode.Tag = templateDialog.Command;
                    treeView1.SelectedNode.Nodes.Add(newTNode);
                    try 
                    {
                        SaveXml();
                    }
                    catch
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("菜单创建失败！\n菜单配置文件中可能存在不合法字符。");
                        // Takes the new node back out and saves again so the file matches the
                        // tree.
                        treeView1.SelectedNode.Nodes.Remove(newTNode);
                        SaveXml();
                    }
               }              
            }
            else if (e.ClickedItem == AddCommandTeam)
            {
               // Passes the selected node's text, so the dialog opens with that name already
               // filled in.
               AddCommandDialog templateDialog = new AddCommandDialog(treeView1.SelectedNode.Text, "添加命令分组");
               Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(templateDialog);
               if (templateDialog.Accept == true)
               {
                   TreeNode newTNode = new TreeNode(templateDialog.CommandName);
                   newTNode.Tag = "@TreePoint";
                   // Top-level nodes and nodes with children receive the new group as a child; a
                   // leaf gets it as a sibling under its parent.
                   if (treeView1.SelectedNode.Parent == null | treeView1.SelectedNode.Nodes.Count > 0)
                   {
                       treeView1.SelectedNode.Nodes.Add(newTNode);
                   }
                   else
                   {
                       treeView1.SelectedNode.Parent.Nodes.Add(newTNode);
                   }
                   // Each new group starts with one "@Uninitialize" placeholder, so it is saved as
                   // a group and the user can double-click the placeholder to set the first
                   // command.
                   TreeNode placeholderNode = new TreeNode("未加入命令");
                   placeholderNode.Tag = "@Uninitialize";
                   newTNode.Nodes.Add(placeholderNode);
                   try
                   {
                       SaveXml();
                   }
                   catch
                   {
                       Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("菜单创建失败！\n菜单配置文件中可能存在不合法字符。");
                       treeView1.SelectedNode.Nodes.Remove(newTNode);
                       SaveXml();
                   }
               }                
            }
            else if (e.ClickedItem == ChangeCommand)
            {
                // Leaves are edited with their command filled in; a node with children opens the
                // group form, where Command comes back as "@TreePoint".
                if (treeView1.SelectedNode.Nodes.Count == 0)
                {
                    AddCommandDialog templateDialog = new AddCommandDialog(treeView1.SelectedNode.Text, (string)treeView1.SelectedNode.Tag, "修改快捷命令");
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(templateDialog);
                    if (templateDialog.Accept == true)
                    {                        
                        treeView1.SelectedNode.Text = templateDialog.CommandName;
                        treeView1.SelectedNode.Tag = templateDialog.Command;
                        try
                        {
                            SaveXml();
                        }
                        catch
                        {
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("菜单创建失败！\n菜单配置文件中可能存在不合法字符。");
                            // Restores the text and tag the dialog started with, then saves again.
                            treeView1.SelectedNode.Text = templateDialog.TempText;
                            treeView1.SelectedNode.Tag = templateDialog.TempTag;
                            SaveXml();
                        }
                    }
                }
                else
                {
                	AddCommandDialog templateDialog = new AddCommandDialog(treeView1.SelectedNode.Text, "修改命令分组");
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(templateDialog);
                    if (templateDialog.Accept == true)
                    {
                        treeView1.SelectedNode.Text = templateDialog.CommandName;
                        treeView1.SelectedNode.Tag = templateDialog.Command;
                        try
                        {
                            SaveXml();
                        }
                        catch
                        {
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("菜单创建失败！\n菜单配置文件中可能存在不合法字符。");
                            treeView1.SelectedNode.Text = templateDialog.TempText;
                            treeView1.SelectedNode.Tag = templateDialog.TempTag;
                            SaveXml();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows Parent links up to a node that has none; for a top-level node it returns that
        /// node itself.
        /// </summary>
        private TreeNode TopLevelNode(TreeNode sonnode)
        {
            while (sonnode.Parent != null)
            {
                sonnode = sonnode.Parent;
            }
            return sonnode;
        }

        /// <summary>
        /// Pressing Escape in the tree sends a single cancel character (code 3) to the command
        /// line.
        /// </summary>
        private void treeView1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Autodesk.AutoCAD.Internal.Utils.WriteToCommandLine(Convert.ToChar(3).ToString());
            }
            
        }

        /// <summary>
        /// Rewrites the whole file from the current tree and lets exceptions reach the caller,
        /// which uses them to roll back.
        /// </summary>
        private void SaveXml()
        {
            TreeExXML.TreeExXMLCls treeCaller = new TreeExXML.TreeExXMLCls();
            treeCaller.TreeToXML(treeView1, Directory.GetCurrentDirectory() + "\\Smenu.xml");
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AddCommandTeam = new System.Windows.Forms.ToolStripMenuItem();
            this.AddCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.ChangeCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.RemoveCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.FullRowSelect = true;
            this.treeView1.HideSelection = false;
            this.treeView1.Indent = 15;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(100, 100);
            this.treeView1.TabIndex = 0;
            this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            this.treeView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView1_KeyUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddCommandTeam,
            this.AddCommand,
            this.ChangeCommand,
            this.toolStripSeparator1,
            this.RemoveCommand});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 120);
            this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // AddCommandTeam
            // 
            this.AddCommandTeam.Name = "AddCommandTeam";
            this.AddCommandTeam.Size = new System.Drawing.Size(152, 22);
            this.AddCommandTeam.Text = "添加命令分组";
            // 
            // AddCommand
            // 
            this.AddCommand.Name = "AddCommand";
            this.AddCommand.Size = new System.Drawing.Size(152, 22);
            this.AddCommand.Text = "添加快捷命令";
            // 
            // ChangeCommand
            // 
            this.ChangeCommand.Name = "ChangeCommand";
            this.ChangeCommand.Size = new System.Drawing.Size(152, 22);
            this.ChangeCommand.Text = "修改快捷命令";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // RemoveCommand
            // 
            this.RemoveCommand.Name = "RemoveCommand";
            this.RemoveCommand.Size = new System.Drawing.Size(152, 22);
            this.RemoveCommand.Text = "删除快捷命令";
            // 
            // Smenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Name = "Smenu";
            this.Size = new System.Drawing.Size(100, 100);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
