/*
 * Modal WinForms dialog that collects a menu entry's display name and command string for the
 * palette tree. Each constructor picks a mode: an empty form for a new command, a group-name form
 * with the command box disabled, or an edit form filled in from a leaf's text and tag. The accept
 * handler checks the inputs, copies them into fields and closes the form. Callers then read
 * Accept, CommandName and Command, and use TempText and TempTag to put a node back when saving
 * fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.DatabaseServices;

namespace PaletteSet
{
    public class AddCommandDialog : Form
    {
        /// <summary>
        /// commandname and command stay null until the accept button succeeds; temptext and tempTag
        /// keep the values the dialog opened with.
        /// </summary>
        private string commandname,command,temptext,tempTag;
        /// <summary>
        /// False until a checked accept; cancelling or closing the window leaves it false, so
        /// callers test this property rather than a dialog result.
        /// </summary>
        private bool accept;

        public AddCommandDialog(string note)
        {
            InitializeComponent();
            this.Text = note;
        }

        public AddCommandDialog(string text,string note)
        {
            InitializeComponent();
            this.tB_CommandName.Text = text;
            this.tB_Command.Text = "";
            this.tB_Command.Enabled = false;
            temptext = text;
            tempTag = "@TreePoint";
            this.Text = note;
            // Only these two titles change the first label's caption; any other title keeps the
            // designer text.
            if (note == "修改命令分组" | note == "添加命令分组")
            {
            	this.label1.Text = "命令分组:";
            }
        }

        public AddCommandDialog(string text,string Tag, string note)
        {
            InitializeComponent();
            this.tB_CommandName.Text = text;
            if (Tag == "@Uninitialize")
            {
                this.tB_Command.Text = null;
            }
            else
            {
                this.tB_Command.Text = Tag;
            }
            temptext = text;
            tempTag = Tag;
            this.Text = note;
            this.label1.Text = "命令说明:";
        }

        public string CommandName
        {
        	get 
            {
                return commandname;
            }
        }

        public string Command
        {
            get
            {
            	return command;
            }
        }

        public string TempText
        {
        	get
            {
                return temptext;
            }
        }

        public string TempTag
        {
            get
            {
                return tempTag;
            }
        }

        public bool Accept
        {
        	get
            {
                return accept;
            }
        }

        private void bt_Accept_Click(object sender, EventArgs e)
        {
            if (this.tB_CommandName.Text == "")
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("请输入命令名");
                return ;
            }
            if (this.tB_Command.Enabled == false)
            {
            	command = "@TreePoint";
                commandname = this.tB_CommandName.Text;
                accept = true;
                this.Close();
                return;
            }
            if (this.tB_Command.Text == "")
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("请输入命令");
                return ;
            }
            command = this.tB_Command.Text;
            commandname = this.tB_CommandName.Text;
            accept = true;
            this.Close();
        }

        /// <summary>
        /// Also reached through Escape, because this button is the form's CancelButton.
        /// </summary>
        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            accept = false;
            this.Close();
        }

        private void AddCommandDialog_Load(object sender, EventArgs e)
        {

        }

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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tB_CommandName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tB_Command = new System.Windows.Forms.TextBox();
            this.bt_Accept = new System.Windows.Forms.Button();
            this.bt_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(37, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "命令说明:";
            this.label1.UseWaitCursor = false;
            // 
            // tB_CommandName
            // 
            this.tB_CommandName.Location = new System.Drawing.Point(113, 30);
            this.tB_CommandName.Name = "tB_CommandName";
            this.tB_CommandName.Size = new System.Drawing.Size(124, 21);
            this.tB_CommandName.TabIndex = 1;
            this.tB_CommandName.UseWaitCursor = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(48, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "命令:";
            this.label2.UseWaitCursor = false;
            // 
            // tB_Command
            // 
            this.tB_Command.Location = new System.Drawing.Point(113, 73);
            this.tB_Command.Name = "tB_Command";
            this.tB_Command.Size = new System.Drawing.Size(124, 21);
            this.tB_Command.TabIndex = 3;
            this.tB_Command.UseWaitCursor = false;
            // 
            // bt_Accept
            // 
            this.bt_Accept.Location = new System.Drawing.Point(43, 115);
            this.bt_Accept.Name = "bt_Accept";
            this.bt_Accept.Size = new System.Drawing.Size(74, 28);
            this.bt_Accept.TabIndex = 4;
            this.bt_Accept.Text = "确定";
            this.bt_Accept.UseVisualStyleBackColor = true;
            this.bt_Accept.UseWaitCursor = false;
            this.bt_Accept.Click += new System.EventHandler(this.bt_Accept_Click);
            // 
            // bt_Cancel
            // 
            this.bt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_Cancel.Location = new System.Drawing.Point(158, 115);
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.Size = new System.Drawing.Size(74, 28);
            this.bt_Cancel.TabIndex = 5;
            this.bt_Cancel.Text = "取消";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.UseWaitCursor = false;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            // 
            // AddCommandDialog
            // 
            this.AcceptButton = this.bt_Accept;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_Cancel;
            this.ClientSize = new System.Drawing.Size(275, 166);
            this.Controls.Add(this.bt_Cancel);
            this.Controls.Add(this.bt_Accept);
            this.Controls.Add(this.tB_Command);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tB_CommandName);
            this.Controls.Add(this.label1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddCommandDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "自定义命令";
            this.UseWaitCursor = false;
            this.Load += new System.EventHandler(this.AddCommandDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tB_CommandName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tB_Command;
        private System.Windows.Forms.Button bt_Accept;
        private System.Windows.Forms.Button bt_Cancel;
    }
}
