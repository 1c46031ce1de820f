/*
 * Lets the user edit the company ID, login name and password of one of three account slots held in
 * a DCOAccountS passed in by the caller. Load fills the fields and selects a slot, switching slots
 * writes the fields back into the previous slot before showing the next one, and OK stores the
 * fields into the selected slot. The caller reads back the same DCOAccountS object and the save
 * checkbox state after the dialog closes. Clicking any text box can launch the Windows touch
 * keyboard, and dragging the form body moves the window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static LibDCOSetting.LibDCOSetting;

namespace LibDCOSetting
{
    public partial class FormDCOSetting : Form
    {
        private static bool bIsDragging = true;
        /// <summary>
        /// Index of a 1920-pixel-wide screen span to center the form on; a negative value keeps the
        /// designer position.
        /// </summary>
        private int m_nXPosOnWide = -1;
        DCOAccountS m_dcoAccounts;
        /// <summary>
        /// Slot whose values are currently shown in the text boxes;
        /// comboBoxDCO_SelectedIndexChanged saves the fields into this slot before it switches.
        /// </summary>
        int m_NowSelectIndex;

        public FormDCOSetting(DCOAccountS accounts, int nXPosOnWide)
        {
            m_dcoAccounts = accounts;
            InitializeComponent();
            // With this constructor the checkbox is locked checked, so GetCheckBoxSaveIt always
            // returns true.
            checkBoxSaveIt.Enabled = false;
            checkBoxSaveIt.Checked = true;
            m_nXPosOnWide = nXPosOnWide;
        }

        public FormDCOSetting(DCOAccountS accounts, bool bRequiredForSaveShows, bool bRequiredForSaveValue, int nXPosOnWide, bool useSoftwareKeyboard = false)
        {
            m_dcoAccounts = accounts;
            InitializeComponent();
            checkBoxSaveIt.Enabled = bRequiredForSaveShows;
            checkBoxSaveIt.Checked = bRequiredForSaveValue;
            m_nXPosOnWide = nXPosOnWide;
            SoftwareKeyboard = useSoftwareKeyboard;
        }

        public bool GetCheckBoxSaveIt()
        {
            return checkBoxSaveIt.Checked;
        }

        public DCOAccountS GetDCOAccountS()
        {
            return m_dcoAccounts;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            int nSelectIndex = comboBoxDCO.SelectedIndex;
            // Only the three combo entries, indices 0 to 2, map to account slots.
            if (nSelectIndex >= 3)
            {
                this.DialogResult = DialogResult.Cancel;
                return;
            }
            DCOAccount account = new DCOAccount(textBoxDCOCampanyID.Text, textBoxDCOLoginName.Text, textBoxDCOPassword.Text);
            m_dcoAccounts.UpdateDCOAccount(nSelectIndex, account, true);
            this.DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void FormDCOSetting_Load(object sender, EventArgs e)
        {
            int selectedIndex = m_dcoAccounts.GetSelectedIndex();
            // A stored index outside 0 to 2 falls back to the first slot.
            if (selectedIndex < 0 || selectedIndex >= 3)
                selectedIndex = 0;

            textBoxDCOCampanyID  .Text = m_dcoAccounts.GetSelectedAccount().GetCompanyID();
            textBoxDCOLoginName  .Text = m_dcoAccounts.GetSelectedAccount().GetUserName();
            textBoxDCOPassword   .Text = m_dcoAccounts.GetSelectedAccount().GetPassword();
            // Set before SelectedIndex because assigning SelectedIndex can raise
            // SelectedIndexChanged, which writes the text boxes into m_NowSelectIndex; otherwise
            // they would go into slot 0, the field's default.
            m_NowSelectIndex = selectedIndex;
            comboBoxDCO.SelectedIndex = selectedIndex;
            m_dcoAccounts.UpdateDCOAccount(selectedIndex);
            //______Show rule ______
            if (m_nXPosOnWide >= 0 )
            {
                // Centers the form horizontally within its span: with nXPosOnWide 1 and Width 400,
                // Left = 1920 + 760 = 2680.
                this.Left = m_nXPosOnWide * 1920 + (1920 - this.Width)/2;
            }
        }
        //______Mouse down Mouse Move______

        Point m_mousePoint;    // record the mouse position

        private void FormDCOSetting_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void comboBoxDCO_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nSelectIndex = comboBoxDCO.SelectedIndex;
            if (nSelectIndex >= 3)
                return;
            DCOAccount account = new DCOAccount(textBoxDCOCampanyID.Text, textBoxDCOLoginName.Text, textBoxDCOPassword.Text);
            // Stores the edits of the slot being left so they are not lost when the fields are
            // overwritten below.
            m_dcoAccounts.UpdateDCOAccount(m_NowSelectIndex, account, true);

            m_NowSelectIndex = nSelectIndex;
            DCOAccount accountNew = m_dcoAccounts.GetAccount(m_NowSelectIndex);
            m_dcoAccounts.UpdateDCOAccount(m_NowSelectIndex, accountNew, true);

            textBoxDCOCampanyID  .Text = accountNew.GetCompanyID();
            textBoxDCOLoginName  .Text = accountNew.GetUserName();
            textBoxDCOPassword   .Text = accountNew.GetPassword();
        }

        private void FormDCOSetting_MouseDown(object sender, MouseEventArgs e)
        {
            if (bIsDragging && (e.Button & MouseButtons.Left) == MouseButtons.Left)            // If the Left mouse button is pressed
            {
                // Client coordinates of the grab point, used as the drag anchor.
                m_mousePoint = new Point(e.X, e.Y);   // record the mouse down position
            }
        }

        private void FormDCOSetting_MouseMove(object sender, MouseEventArgs e)
        {
            if (bIsDragging && (e.Button & MouseButtons.Left) == MouseButtons.Left)            // If the Left mouse button  is pressed
            {
                // Moving by the cursor's offset from the anchor keeps the grabbed point under the
                // cursor; e.g. anchor 10 and e.X 15 moves Left by 5.
                Left += e.X - m_mousePoint.X;
                Top += e.Y - m_mousePoint.Y;
            }
        }


        /// <summary>
        /// Only the second constructor can set this; the first leaves it false, so no keyboard is
        /// launched.
        /// </summary>
        private bool SoftwareKeyboard = false;

        public void LoadOnscreenKeyBoard()
        {
            if (SoftwareKeyboard == true)
            {
                try
                {
                    string sEnvVariable = string.Empty;
                    string sProcessPath;
                    foreach (System.Collections.DictionaryEntry env in System.Environment.GetEnvironmentVariables())
                    {
                        // Uses the 64-bit Common Files folder, which this variable names even when
                        // a 32-bit process runs.
                        if (env.Key.Equals("CommonProgramW6432"))
                        {
                            sEnvVariable = env.Value.ToString();
                            break;
                        }
                    }

                    if (sEnvVariable.Equals(string.Empty))
                        sProcessPath = @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe";
                    else
                        sProcessPath = Path.Combine(sEnvVariable, @"microsoft shared\ink\TabTip.exe");

                    System.Diagnostics.Process.Start(sProcessPath);
                }
                catch (Exception)
                { }
            }
        }

		private void textBoxDCOCampanyID_Click(object sender, EventArgs e)
		{
			// All three text boxes share this handler.
			LoadOnscreenKeyBoard();
		}
	}
}
