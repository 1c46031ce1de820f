namespace LibDCOSetting
{
    partial class FormDCOSetting
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDCOSetting));
            this.groupBoxDCO = new System.Windows.Forms.GroupBox();
            this.checkBoxSaveIt = new System.Windows.Forms.CheckBox();
            this.textBoxDCOPassword = new System.Windows.Forms.TextBox();
            this.textBoxDCOLoginName = new System.Windows.Forms.TextBox();
            this.textBoxDCOCampanyID = new System.Windows.Forms.TextBox();
            this.comboBoxDCO = new System.Windows.Forms.ComboBox();
            this.labelDCOPassword = new System.Windows.Forms.Label();
            this.labelDCOUserName = new System.Windows.Forms.Label();
            this.labelDCOCampanyID = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxDCO.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxDCO
            // 
            this.groupBoxDCO.Controls.Add(this.checkBoxSaveIt);
            this.groupBoxDCO.Controls.Add(this.textBoxDCOPassword);
            this.groupBoxDCO.Controls.Add(this.textBoxDCOLoginName);
            this.groupBoxDCO.Controls.Add(this.textBoxDCOCampanyID);
            this.groupBoxDCO.Controls.Add(this.comboBoxDCO);
            this.groupBoxDCO.Controls.Add(this.labelDCOPassword);
            this.groupBoxDCO.Controls.Add(this.labelDCOUserName);
            this.groupBoxDCO.Controls.Add(this.labelDCOCampanyID);
            resources.ApplyResources(this.groupBoxDCO, "groupBoxDCO");
            this.groupBoxDCO.Name = "groupBoxDCO";
            this.groupBoxDCO.TabStop = false;
            // 
            // checkBoxSaveIt
            // 
            resources.ApplyResources(this.checkBoxSaveIt, "checkBoxSaveIt");
            this.checkBoxSaveIt.Name = "checkBoxSaveIt";
            this.checkBoxSaveIt.UseVisualStyleBackColor = true;
            // 
            // textBoxDCOPassword
            // 
            resources.ApplyResources(this.textBoxDCOPassword, "textBoxDCOPassword");
            this.textBoxDCOPassword.Name = "textBoxDCOPassword";
            this.textBoxDCOPassword.Click += new System.EventHandler(this.textBoxDCOCampanyID_Click);
            // 
            // textBoxDCOLoginName
            // 
            resources.ApplyResources(this.textBoxDCOLoginName, "textBoxDCOLoginName");
            this.textBoxDCOLoginName.Name = "textBoxDCOLoginName";
            this.textBoxDCOLoginName.Click += new System.EventHandler(this.textBoxDCOCampanyID_Click);
            // 
            // textBoxDCOCampanyID
            // 
            resources.ApplyResources(this.textBoxDCOCampanyID, "textBoxDCOCampanyID");
            this.textBoxDCOCampanyID.Name = "textBoxDCOCampanyID";
            this.textBoxDCOCampanyID.Click += new System.EventHandler(this.textBoxDCOCampanyID_Click);
            // 
            // comboBoxDCO
            // 
            this.comboBoxDCO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxDCO, "comboBoxDCO");
            this.comboBoxDCO.FormattingEnabled = true;
            this.comboBoxDCO.Items.AddRange(new object[] {
            resources.GetString("comboBoxDCO.Items"),
            resources.GetString("comboBoxDCO.Items1"),
            resources.GetString("comboBoxDCO.Items2")});
            this.comboBoxDCO.Name = "comboBoxDCO";
            this.comboBoxDCO.SelectedIndexChanged += new System.EventHandler(this.comboBoxDCO_SelectedIndexChanged);
            // 
            // labelDCOPassword
            // 
            resources.ApplyResources(this.labelDCOPassword, "labelDCOPassword");
            this.labelDCOPassword.Name = "labelDCOPassword";
            // 
            // labelDCOUserName
            // 
            resources.ApplyResources(this.labelDCOUserName, "labelDCOUserName");
            this.labelDCOUserName.Name = "labelDCOUserName";
            // 
            // labelDCOCampanyID
            // 
            resources.ApplyResources(this.labelDCOCampanyID, "labelDCOCampanyID");
            this.labelDCOCampanyID.Name = "labelDCOCampanyID";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.ForeColor = System.Drawing.Color.Black;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.ForeColor = System.Drawing.Color.Black;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // FormDCOSetting
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxDCO);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormDCOSetting";
            this.Load += new System.EventHandler(this.FormDCOSetting_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.FormDCOSetting_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormDCOSetting_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormDCOSetting_MouseMove);
            this.groupBoxDCO.ResumeLayout(false);
            this.groupBoxDCO.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBoxDCO;
        private System.Windows.Forms.TextBox textBoxDCOPassword;
        private System.Windows.Forms.TextBox textBoxDCOLoginName;
        private System.Windows.Forms.TextBox textBoxDCOCampanyID;
        private System.Windows.Forms.ComboBox comboBoxDCO;
        private System.Windows.Forms.Label labelDCOPassword;
        private System.Windows.Forms.Label labelDCOUserName;
        private System.Windows.Forms.Label labelDCOCampanyID;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.CheckBox checkBoxSaveIt;
    }
}
