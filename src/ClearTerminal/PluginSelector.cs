/*
 * Modal dialog that lists the loaded plugins with their names and versions. When OK is pressed
 * with a row selected, the chosen IPlugin is stored in the public field and the dialog closes with
 * DialogResult.OK. Cancel closes through the form's CancelButton.
 */
using System.Windows.Forms;
using ClearTerminal.Plugin;

namespace ClearTerminal
{
    public class PluginSelector : Form
    {
        /// <summary>
        /// Stays null unless OK is pressed with a row selected.
        /// </summary>
        public IPlugin plugin;

        private System.ComponentModel.IContainer components = null;
        private Button ButtonOk;
        private Button ButtonCancel;
        private ListView PluginListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        public PluginSelector()
        {
            InitializeComponent();
        }

        private void ButtonOk_Click(object sender, System.EventArgs e)
        {
            // OK also acts as the AcceptButton, so this check keeps the dialog open until a row is
            // selected.
            if (PluginListView.SelectedItems.Count > 0)
            {
                // Tag holds the IPlugin instance stored when the list was filled.
                plugin = (IPlugin)PluginListView.SelectedItems[0].Tag;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void PluginSelector_Load(object sender, System.EventArgs e)
        {
            // The list is filled once, on load, and is not refreshed while the dialog is open.
            foreach (PluginListEntry entry in PluginManager.PluginList)
            {
                ListViewItem newItem = new ListViewItem(entry.plugin.ToString());
                newItem.SubItems.Add(entry.plugin.Version);
                newItem.Tag = entry.plugin;
                PluginListView.Items.Add(newItem);
            }
        }

        private void PluginListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // OK starts disabled and is enabled only while a row is selected.
            ButtonOk.Enabled = PluginListView.SelectedItems.Count > 0;
        }

        public bool EnableOkButton
        {
            // Hides OK rather than disabling it. The property is write-only.
            set { ButtonOk.Visible = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PluginSelector));
            this.ButtonOk = new Button();
            this.ButtonCancel = new Button();
            this.PluginListView = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ButtonOk.Enabled = false;
            this.ButtonOk.Location = new System.Drawing.Point(202, 229);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.ButtonOk.TabIndex = 0;
            this.ButtonOk.Text = "&Ok";
            this.ButtonOk.UseVisualStyleBackColor = true;
            this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ButtonCancel.DialogResult = DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(283, 229);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 1;
            this.ButtonCancel.Text = "&Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // PluginListView
            // 
            this.PluginListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.PluginListView.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2});
            this.PluginListView.FullRowSelect = true;
            this.PluginListView.GridLines = true;
            this.PluginListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.PluginListView.Location = new System.Drawing.Point(12, 12);
            this.PluginListView.MultiSelect = false;
            this.PluginListView.Name = "PluginListView";
            this.PluginListView.Size = new System.Drawing.Size(346, 211);
            this.PluginListView.TabIndex = 2;
            this.PluginListView.UseCompatibleStateImageBehavior = false;
            this.PluginListView.View = View.Details;
            this.PluginListView.SelectedIndexChanged += new System.EventHandler(this.PluginListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Plugin";
            this.columnHeader1.Width = 195;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Version";
            // 
            // PluginSelector
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(370, 264);
            this.Controls.Add(this.PluginListView);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PluginSelector";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Plugins";
            this.Load += new System.EventHandler(this.PluginSelector_Load);
            this.ResumeLayout(false);
        }
    }
}
