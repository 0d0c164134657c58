/*
 * Lays out the control as a split container that fills it, with the shell tree docked in the left
 * panel. A detail-view tri-state list with Name, Date Modified and Size columns sits in the right
 * panel. Both child views read DPI, colors and time format when they are constructed.
 */
using System.Collections.Generic;
using GongSolutions.Shell;
using System.Windows.Forms;

namespace SylaNex
{
    public partial class Genie_ShellTreeList : UserControl
    {
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ColumnHeader COL_Name;
        private System.Windows.Forms.ColumnHeader COL_DateModified;
        private System.Windows.Forms.ColumnHeader COL_Size;
        public ShellTreeView shellTreeView1;
        private TriStateCheckBoxesListView triStateCheckBoxesListView1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer1 = new SplitContainer();
            shellTreeView1 = new GongSolutions.Shell.ShellTreeView(DPI, BACKCOLOR, FORECOLOR);
            triStateCheckBoxesListView1 = new GongSolutions.Shell.TriStateCheckBoxesListView(DPI, TimeFormat, headerBackColor, FORECOLOR);
            COL_Name = new ColumnHeader();
            COL_DateModified = new ColumnHeader();
            COL_Size = new ColumnHeader();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(shellTreeView1);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(triStateCheckBoxesListView1);
            splitContainer1.Size = new System.Drawing.Size(526, 362);
            splitContainer1.SplitterDistance = 175;
            splitContainer1.TabIndex = 0;
            // 
            // shellTreeView1
            // 
            shellTreeView1.Dock = DockStyle.Fill;
            shellTreeView1.LoadingNodeCaption = null;
            shellTreeView1.Location = new System.Drawing.Point(0, 0);
            shellTreeView1.Name = "shellTreeView1";
            shellTreeView1.Size = new System.Drawing.Size(175, 362);
            shellTreeView1.TabIndex = 0;
            shellTreeView1.BackColor = this.BACKCOLOR;
            shellTreeView1.ForeColor = this.FORECOLOR;
            // 
            // triStateCheckBoxesListView1
            // 
            triStateCheckBoxesListView1.AutoCheckSelected = true;
            triStateCheckBoxesListView1.Columns.AddRange(new ColumnHeader[] {
            COL_Name,
            COL_DateModified,
            COL_Size});
            triStateCheckBoxesListView1.Dock = DockStyle.Fill;
            triStateCheckBoxesListView1.LoadingNodeCaption = null;
            triStateCheckBoxesListView1.Location = new System.Drawing.Point(0, 0);
            triStateCheckBoxesListView1.Name = "triStateCheckBoxesListView1";
            triStateCheckBoxesListView1.Size = new System.Drawing.Size(347, 362);
            triStateCheckBoxesListView1.TabIndex = 0;
            triStateCheckBoxesListView1.UseCompatibleStateImageBehavior = false;
            triStateCheckBoxesListView1.UseTriStateCheckBoxes = true;
            triStateCheckBoxesListView1.View = View.Details;
            // 
            // COL_Name
            // 
            COL_Name.Text = "Name";
            COL_Name.Width = 129;
            // 
            // COL_DateModified
            // 
            COL_DateModified.Text = "Date Modified";
            COL_DateModified.Width = 199;
            // 
            // COL_Size
            // 
            COL_Size.Text = "Size";
            COL_Size.Width = 214;
            // 
            // Genie_ShellTreeList
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Name = "Genie_ShellTreeList";
            Size = new System.Drawing.Size(526, 362);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
