/*
 * Modal dialog that edits a caller-supplied ProxyEx in place, choosing between the system proxy,
 * no proxy, or an explicit host, port and account. The constructor maps the current settings to
 * one of three radio buttons, the radio handlers write UseSystemProxy and toggle the address and
 * account fields, and the OK handler writes the full chosen state into the same object. Because
 * that object is shared, a FormClosed handler puts back the original UseSystemProxy unless the
 * dialog closed with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;

namespace DataCabinetOnlineSDK
{
    public class ProxyDialog : Form
    {
        #region 定数
        private static string HTTP = "http://";
        private static string PARAM = ":";

        private static string ERROR_MESSAGE = "アドレス設定が正しくありません";
        #endregion

        #region メンバ変数
        /// <summary>
        /// Same instance the caller passed in, or a new one when it passed null; edits made here
        /// are visible to the caller.
        /// </summary>
        private ProxyEx proxy;
        /// <summary>
        /// Captured before any radio button is checked, because checking one in the constructor
        /// already fires a handler that writes UseSystemProxy.
        /// </summary>
        private bool savedUseSystemProxy;

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox tbPassword;
        private Label lbPassword;
        private TextBox tbUserID;
        private Label lbUserID;
        private TextBox tbPort;
        private Label lbPort;
        private TextBox tbAddress;
        private Label lbAddress;
        private RadioButton rbProxy;
        private RadioButton rbNotProxy;
        private RadioButton rbIE;
        private Button btOK;
        private Button btCancel;
        #endregion


        #region プロパティ
        public ProxyEx Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }
        #endregion

        #region コンストラクタ
        public ProxyDialog(ProxyEx proxySettings)
        {
            // Must run first: it creates the controls and wires the CheckedChanged handlers that
            // the assignments below trigger.
            InitializeComponent();
            if (proxySettings == null)
            {
                proxy = new ProxyEx(true);
            }
            else
            {
                proxy = proxySettings;
            }
            savedUseSystemProxy = proxy.UseSystemProxy;
            // Only UseSystemProxy is restored; the address, server, user, password and credentials
            // are written only by btOK_Click, which sets DialogResult to OK.
            FormClosed += delegate
            {
                if (DialogResult != DialogResult.OK)
                {
                    proxy.UseSystemProxy = savedUseSystemProxy;
                }
            };
            if (proxy != null)
            {
                if (proxy.UseSystemProxy)
                {
                    //OSのプロキシ設定引き継ぐのチェック
                    rbIE.Checked = true;
                    return;
                }
                else if (proxy.Address == null)
                {
                    //プロキシを使用しないのチェック
                    rbNotProxy.Checked = true;
                    return;
                }
                else
                {
                    // Checking this runs rbProxy_CheckedChanged, which enables the address and
                    // account fields that the designer leaves disabled.
                    rbProxy.Checked = true;
                    tbAddress.Text = proxy.Address.Host;
                    tbPort.Text = proxy.Address.Port.ToString();
                    tbUserID.Text = proxy.ProxyUser;
                    tbPassword.Text = proxy.ProxyPassword;
                }
            }
            else
            {
                //OSのプロキシ設定引き継ぐのチェック
                rbIE.Checked = true;
            }
        }
        #endregion

        #region ボタンイベント
        /// <summary>
        /// These handlers write UseSystemProxy to the caller's object as soon as the selection
        /// changes. Closing without OK restores the earlier value.
        /// </summary>
        private void rbIE_CheckedChanged(object sender, EventArgs e)
        {
            if (proxy != null)
            {
                proxy.UseSystemProxy = true;
            }
            disableControl();
        }

        private void rbNotProxy_CheckedChanged(object sender, EventArgs e)
        {
            if (proxy != null)
            {
                proxy.UseSystemProxy = false;
            }
            disableControl();
        }

        /// <summary>
        /// Enables the entry fields only; UseSystemProxy is not changed until OK is pressed.
        /// </summary>
        private void rbProxy_CheckedChanged(object sender, EventArgs e)
        {
            enableControl();
        }
        #endregion

        #region 各入力ボックスのEnabled制御処理
        private void disableControl()
        {
            lbAddress.Enabled = false;
            lbPassword.Enabled = false;
            lbPort.Enabled = false;
            lbUserID.Enabled = false;
            tbAddress.Enabled = false;
            tbPassword.Enabled = false;
            tbPort.Enabled = false;
            tbUserID.Enabled = false;
        }

        private void enableControl()
        {
            lbAddress.Enabled = true;
            lbPassword.Enabled = true;
            lbPort.Enabled = true;
            lbUserID.Enabled = true;
            tbAddress.Enabled = true;
            tbPassword.Enabled = true;
            tbPort.Enabled = true;
            tbUserID.Enabled = true;
        }
        #endregion

        #region OK ボタンイベント
        private void btOK_Click(object sender, EventArgs e)
        {
            if (rbProxy.Checked)
            {
                proxy.UseSystemProxy = false;
                try
                {
                    // Throws for text Uri cannot parse, such as an invalid port; the dialog then
                    // stays open with UseSystemProxy already false, which FormClosed reverts if
                    // the user cancels.
                    Uri uri = new Uri(HTTP + tbAddress.Text + PARAM + tbPort.Text);
                    proxy.Address = uri;
                }
                catch (Exception)
                {
                    MessageBox.Show(this, ERROR_MESSAGE);
                    return;
                }
                // ProxyServer keeps host and port without the scheme, unlike Address.
                proxy.ProxyServer = tbAddress.Text + PARAM + tbPort.Text;
                proxy.ProxyUser = tbUserID.Text;
                proxy.ProxyPassword = tbPassword.Text;

                // Credentials are built even when the user and password boxes are empty.
                ICredentials credential = new NetworkCredential(tbUserID.Text, tbPassword.Text);
                proxy.Credentials = credential;
            }
            else if (rbNotProxy.Checked)
            {
                // Both non-explicit branches clear every address and account field so no earlier
                // host or credentials remain.
                proxy.UseSystemProxy = false;
                proxy.Address = null;
                proxy.ProxyServer = null;
                proxy.ProxyUser = null;
                proxy.ProxyPassword = null;
                proxy.Credentials = null;
            }
            else
            {
                proxy.UseSystemProxy = true;
                proxy.Address = null;
                proxy.ProxyServer = null;
                proxy.ProxyUser = null;
                proxy.ProxyPassword = null;
                proxy.Credentials = null;
            }
            // Setting DialogResult closes the modal dialog and marks it as OK, so the FormClosed
            // handler keeps the new values.
            DialogResult = DialogResult.OK;
        }
        #endregion

        // キャンセルボタンのイベントハンドラ
        private void btCancel_Click(object sender, EventArgs e)
        {
            // The designer also sets this button's DialogResult to Cancel, so FormClosed restores
            // UseSystemProxy.
            this.Close();
        }
        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.lbPassword = new System.Windows.Forms.Label();
            this.tbUserID = new System.Windows.Forms.TextBox();
            this.lbUserID = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.lbPort = new System.Windows.Forms.Label();
            this.tbAddress = new System.Windows.Forms.TextBox();
            this.lbAddress = new System.Windows.Forms.Label();
            this.rbProxy = new System.Windows.Forms.RadioButton();
            this.rbNotProxy = new System.Windows.Forms.RadioButton();
            this.rbIE = new System.Windows.Forms.RadioButton();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.tbPort);
            this.groupBox1.Controls.Add(this.lbPort);
            this.groupBox1.Controls.Add(this.tbAddress);
            this.groupBox1.Controls.Add(this.lbAddress);
            this.groupBox1.Controls.Add(this.rbProxy);
            this.groupBox1.Controls.Add(this.rbNotProxy);
            this.groupBox1.Controls.Add(this.rbIE);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(468, 192);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "プロキシサーバー";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbPassword);
            this.groupBox2.Controls.Add(this.lbPassword);
            this.groupBox2.Controls.Add(this.tbUserID);
            this.groupBox2.Controls.Add(this.lbUserID);
            this.groupBox2.Location = new System.Drawing.Point(17, 99);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(432, 80);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "プロキシサーバーのアカウント";
            // 
            // tbPassword
            // 
            this.tbPassword.Enabled = false;
            this.tbPassword.Location = new System.Drawing.Point(75, 50);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(332, 19);
            this.tbPassword.TabIndex = 9;
            // 
            // lbPassword
            // 
            this.lbPassword.AutoSize = true;
            this.lbPassword.Enabled = false;
            this.lbPassword.Location = new System.Drawing.Point(6, 53);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(58, 12);
            this.lbPassword.TabIndex = 9;
            this.lbPassword.Text = "パスワード：";
            // 
            // tbUserID
            // 
            this.tbUserID.Enabled = false;
            this.tbUserID.Location = new System.Drawing.Point(75, 20);
            this.tbUserID.Name = "tbUserID";
            this.tbUserID.Size = new System.Drawing.Size(332, 19);
            this.tbUserID.TabIndex = 8;
            // 
            // lbUserID
            // 
            this.lbUserID.AutoSize = true;
            this.lbUserID.Enabled = false;
            this.lbUserID.Location = new System.Drawing.Point(6, 27);
            this.lbUserID.Name = "lbUserID";
            this.lbUserID.Size = new System.Drawing.Size(63, 12);
            this.lbUserID.TabIndex = 8;
            this.lbUserID.Text = "ユーザー名：";
            // 
            // tbPort
            // 
            this.tbPort.Enabled = false;
            this.tbPort.Location = new System.Drawing.Point(78, 73);
            this.tbPort.MaxLength = 5;
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(64, 19);
            this.tbPort.TabIndex = 6;
            // 
            // lbPort
            // 
            this.lbPort.AutoSize = true;
            this.lbPort.Enabled = false;
            this.lbPort.Location = new System.Drawing.Point(15, 76);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(39, 12);
            this.lbPort.TabIndex = 5;
            this.lbPort.Text = "ポート：";
            // 
            // tbAddress
            // 
            this.tbAddress.Enabled = false;
            this.tbAddress.Location = new System.Drawing.Point(78, 41);
            this.tbAddress.Name = "tbAddress";
            this.tbAddress.Size = new System.Drawing.Size(371, 19);
            this.tbAddress.TabIndex = 4;
            // 
            // lbAddress
            // 
            this.lbAddress.AutoSize = true;
            this.lbAddress.Enabled = false;
            this.lbAddress.Location = new System.Drawing.Point(15, 49);
            this.lbAddress.Name = "lbAddress";
            this.lbAddress.Size = new System.Drawing.Size(47, 12);
            this.lbAddress.TabIndex = 3;
            this.lbAddress.Text = "アドレス：";
            // 
            // rbProxy
            // 
            this.rbProxy.AutoSize = true;
            this.rbProxy.Location = new System.Drawing.Point(336, 18);
            this.rbProxy.Name = "rbProxy";
            this.rbProxy.Size = new System.Drawing.Size(113, 16);
            this.rbProxy.TabIndex = 2;
            this.rbProxy.TabStop = true;
            this.rbProxy.Tag = "2";
            this.rbProxy.Text = "プロキシを使用する";
            this.rbProxy.UseVisualStyleBackColor = true;
            this.rbProxy.CheckedChanged += new System.EventHandler(this.rbProxy_CheckedChanged);
            // 
            // rbNotProxy
            // 
            this.rbNotProxy.AutoSize = true;
            this.rbNotProxy.Location = new System.Drawing.Point(174, 18);
            this.rbNotProxy.Name = "rbNotProxy";
            this.rbNotProxy.Size = new System.Drawing.Size(123, 16);
            this.rbNotProxy.TabIndex = 1;
            this.rbNotProxy.TabStop = true;
            this.rbNotProxy.Tag = "1";
            this.rbNotProxy.Text = "プロキシを使用しない";
            this.rbNotProxy.UseVisualStyleBackColor = true;
            this.rbNotProxy.CheckedChanged += new System.EventHandler(this.rbNotProxy_CheckedChanged);
            // 
            // rbIE
            // 
            this.rbIE.AutoSize = true;
            this.rbIE.Location = new System.Drawing.Point(17, 18);
            this.rbIE.Name = "rbIE";
            this.rbIE.Size = new System.Drawing.Size(117, 16);
            this.rbIE.TabIndex = 0;
            this.rbIE.TabStop = true;
            this.rbIE.Tag = "0";
            this.rbIE.Text = "IEの設定を引き継ぐ";
            this.rbIE.UseVisualStyleBackColor = true;
            this.rbIE.CheckedChanged += new System.EventHandler(this.rbIE_CheckedChanged);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(300, 220);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(80, 34);
            this.btOK.TabIndex = 10;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(400, 220);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(80, 34);
            this.btCancel.TabIndex = 11;
            this.btCancel.Text = "キャンセル";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // ProxyDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(492, 266);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxyDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "プロキシ設定";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
