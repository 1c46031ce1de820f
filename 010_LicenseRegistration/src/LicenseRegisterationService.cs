/*
 * Runs the license registration dialogs, and queries and changes license state through native
 * calls. LicenseModelService, shared through GetInstance, turns native status values into a
 * LicenseContoller.EnumLicenseType and registers a key either in this process or through an
 * external executable. Each launcher class is a state machine over RegistrationProcessType:
 * LaunchRegistrationProcess shows a modal window or message box for the current step, takes the
 * next step from the view model, and calls itself again. The recursive call in BaseModelService is
 * virtual, so it dispatches back to the subclass override. A flow stops at a step with no
 * recursive call, and several of those steps reset the state to BasicConfirmation so the next
 * launch starts over.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using System.Linq;

using System.Data.SQLite;

using System.Windows.Interop;

using System.IO;

namespace LicenseRegistration {
    /// <summary>
    /// Default launcher, used for Paid licenses; subclasses override LaunchView to start the flow
    /// and fall back to this switch for Agree, AgreementConfirmed and Disagree.
    /// </summary>
    public class BaseModelService : Model_Services.Interfaces.ILauncherModelService{
        public Framework.RegistrationProcess RegistrationProcessType { get; set; }

        public Window ParentWindow { get; set; }
        public double ParentLeftValue { get; set; }

        /// <summary>
        /// Given to each shown view as its DataContext; after a dialog closes, its
        /// SelectedRegistrationProcessType decides the next step.
        /// </summary>
        public ViewModels.BaseRegistrationViewModel registrationviewmodel;
        protected Views.LicenseAgreementView endUsrLicenseAgreementview;
        protected Views.TrailRegistrationView trialRegistrationView;

        public BaseModelService() {
        }

        /// <summary>
        /// Only records where dialogs should appear, so a Paid license opens no window.
        /// </summary>
        public virtual void LaunchView( Window parent = null, double windowLeftValue = 0) {
            ParentWindow = parent;
            ParentLeftValue = windowLeftValue;

            Framework.Utilities.windowLeftValue = ParentLeftValue;
        }

        public virtual void LaunchRegistrationProcess() {
            switch(RegistrationProcessType) {
                case Framework.RegistrationProcess.Agree:
                    endUsrLicenseAgreementview = new Views.LicenseAgreementView() { DataContext = registrationviewmodel };
                    if (this.ParentWindow != null) {
                        // The view size is passed as (height, width); a returned X above zero
                        // leads to explicit placement, otherwise the window is only given the
                        // parent as owner.
                        Point pt = Framework.Utilities.GetWindowPosition(ParentLeftValue, new Point(endUsrLicenseAgreementview.ViewActualHeight, endUsrLicenseAgreementview.ViewActualWidth), ParentWindow);

                        if (pt.X > 0) {
                            endUsrLicenseAgreementview.Left = pt.X;
                            endUsrLicenseAgreementview.Top = pt.Y;
                            endUsrLicenseAgreementview.WindowStartupLocation = WindowStartupLocation.Manual;
                        } else {
                            endUsrLicenseAgreementview.Owner = ParentWindow;
                        }
                    }
                    endUsrLicenseAgreementview.ShowDialog();

                    // The recursive call is virtual, so it continues in the subclass override; for
                    // example, a BasicModelService that reaches Agree returns here and then
                    // handles the next step in its own switch before falling back to this one.
                    this.RegistrationProcessType = registrationviewmodel.SelectedRegistrationProcessType;
                    LaunchRegistrationProcess();
                    break;

                case Framework.RegistrationProcess.AgreementConfirmed:
                    // If the license is still Basic, Trial or TrialExpired, the flow re-arms the
                    // first prompt; a Paid license leaves AgreementConfirmed in place, and the
                    // controller then replaces this launcher anyway.
                    LicenseContoller.EnumLicenseType licenseType = LicenseModelService.GetInstance().LicenseType;
                    if (LicenseContoller.EnumLicenseType.Basic == licenseType ||
                        LicenseContoller.EnumLicenseType.TrialExpired == licenseType ||
                        LicenseContoller.EnumLicenseType.Trial == licenseType) {
                        RegistrationProcessType = Framework.RegistrationProcess.BasicConfirmation;
                    }
                    break;

                case Framework.RegistrationProcess.Disagree:
                    // Disagree ends the flow and re-arms the first prompt for the next launch.
                    RegistrationProcessType = Framework.RegistrationProcess.BasicConfirmation;
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Flow for Basic licenses, in which a yes/no prompt leads to the registration window.
    /// </summary>
    public class BasicModelService : BaseModelService{
        Views.BasicRegistrationView licenseRegistrationview;

        public BasicModelService() {
            this.RegistrationProcessType = Framework.RegistrationProcess.BasicConfirmation;
            this.registrationviewmodel = new ViewModels.BasicRegistrationViewModel();
        }

        public override void LaunchView( Window parent = null, double windowLeftValue = 0 ) {
            ParentWindow = parent;
            ParentLeftValue = windowLeftValue;

            Framework.Utilities.windowLeftValue = ParentLeftValue;
            LaunchRegistrationProcess();
        }

        public override void LaunchRegistrationProcess() {
            // Example trace: BasicConfirmation shows the prompt, Yes sets Registration, and the
            // recursive call opens the registration window; No sets Disagree, which the base
            // switch resets to BasicConfirmation before stopping.
            switch (RegistrationProcessType) {
                case Framework.RegistrationProcess.BasicConfirmation:
                    LaunchViewForConfirmation();
                    LaunchRegistrationProcess();
                    break;

                case Framework.RegistrationProcess.Registration:
                    licenseRegistrationview = new Views.BasicRegistrationView() { DataContext = registrationviewmodel };
                    if (this.ParentWindow != null) {
                        Point pt = Framework.Utilities.GetWindowPosition(ParentLeftValue, new Point(licenseRegistrationview.ViewActualHeight, licenseRegistrationview.ViewActualWidth), ParentWindow);
                        if (pt.X > 0) {
                            licenseRegistrationview.Left = pt.X;
                            licenseRegistrationview.Top = pt.Y;
                            licenseRegistrationview.WindowStartupLocation = WindowStartupLocation.Manual;
                        } else {
                            licenseRegistrationview.Owner = ParentWindow;
                        }
                    }

                    licenseRegistrationview.ShowDialog();
                    // If the view model reports Registration again, the window is shown again; the
                    // loop ends only on a step without a recursive call.
                    RegistrationProcessType = registrationviewmodel.SelectedRegistrationProcessType;
                    LaunchRegistrationProcess();
                    break;

                case Framework.RegistrationProcess.Trail:
                    // Trail is not offered for Basic, so it ends the flow and re-arms the prompt.
                    RegistrationProcessType = Framework.RegistrationProcess.BasicConfirmation;
                    break;

                default:
                    base.LaunchRegistrationProcess();
                    break;
            }
        }

        private void LaunchViewForConfirmation() {
            MessageBoxResult result = MessageBoxResult.None;
            // The helper is called before MessageBox.Show so that its preparation applies to this
            // box.
            if (Framework.Utilities.IsWideBoard) {
                Framework.MessageBoxHelper.PrepToPositionMessageBoxOnBoard(ParentWindow);
            }

            string msg;
            {
                    msg = Properties.Resources.ResourceManager.GetString("NeedRegister");
                    result = MessageBox.Show(ParentWindow, msg, Properties.Resources.ResourceManager.GetString("ApplicationTitle"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                    // Any result other than Yes maps to Disagree.
                    if(MessageBoxResult.Yes == result) {
                        RegistrationProcessType = Framework.RegistrationProcess.Registration;
                    }
                    else {
                        RegistrationProcessType = Framework.RegistrationProcess.Disagree;
                    }
            }
        }
    }

    /// <summary>
    /// Holds the current license type and trial day count, filled from native status calls; one
    /// instance is shared through GetInstance and read by the controller and the launchers.
    /// </summary>
    public class LicenseModelService {
        /// <summary>
        /// InitializeLicenseStatus maps the native status: rmsLicensePaid to Paid,
        /// rmsLicenseExpired to TrialExpired, any negative value to Basic, and any other value to
        /// Trial with that value as the remaining day count.
        /// </summary>
        const int rmsLicensePaid     = 999;
        const int rmsLicenseExpired  = 0;

        const int LKC_RESULT =	        1000;
        public const int LKC_S_OK =		1001;	// Valid License
        public const int LKC_S_PURCHASED =	1002;	// Purchased License
        public const int LKC_S_EVALUATION =	1003;	// Evaluation License
        public const int LKC_S_EXPIRED =	1004;	// Expired License

        /// <summary>
        /// A relative path, so the SQLite file is resolved against the process's current directory.
        /// </summary>
        public const string ENTITLEMENT_ID_DATABASE_PATH = "compdata";
        /// <summary>
        /// Registered in place of an entitlement ID that is found in the local database.
        /// </summary>
        public const string LICENSECODE_FOR_ENTITLEMENT_ID = "XXXX-XXXXXX-XXXXXXXX";

        [DllImport( "RMSLicManage.dll" )]
        private static extern int lic_GetLicenseStatus();

        [DllImport( "RMSLicManage.dll" )]
        private static extern int lic_ActivateTrialLicense();

        /// <summary>
        /// Checks if entererd licenses are valid for this program
        /// This will also update the last used date
        /// </summary>
        /// <returns>LKC_S_OK</returns>
        [DllImport( "LKC.dll", CallingConvention = CallingConvention.Cdecl )]
        public static extern int LKC_Check();

        /// <summary>
        /// Registers the license
        /// </summary>
        /// <param name="szKey">License key to register</param>
        /// <returns>LKC_S_PURCHASED</returns>
        [DllImport( "LKC.dll" , CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl )]
        public static extern int LKC_Register( string szKey );

        /// <summary>
        /// Revokes the license
        /// </summary>
        [DllImport( "LKC.dll", CallingConvention = CallingConvention.Cdecl )]
        public static extern int LKC_UnRegister();

        [DllImport( "LKC.dll", CallingConvention = CallingConvention.Cdecl )]
        public static extern int LKC_Start();

        /// <summary>
        /// Initializes the library
        /// </summary>
        /// <param name="programMode">The program mode of this product</param>
        [DllImport( "LKC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi )]
        public static extern void LKC_Initiate( char programMode );

        LicenseContoller.EnumLicenseType licenseType;
        public LicenseContoller.EnumLicenseType LicenseType { get { return licenseType; } set { licenseType = value; } }

        /// <summary>
        /// Written only when the status maps to Trial.
        /// </summary>
        public int trialRemainingDays;

        public bool trialExpired;

        /// <summary>
        /// Construction queries native status immediately, so the first GetInstance call does
        /// native work.
        /// </summary>
        public LicenseModelService() {
            //To check the license Basic, Trail, Paid state
            InitializeLicenseStatus();
        }       

        public void InitializeLicenseStatus(){
            //rms license check
            int rmsLicense = lic_GetLicenseStatus();
            // Worked cases: a status of 12 gives Trial with trialRemainingDays 12, a status of 0
            // gives TrialExpired, and a status of -1 gives Basic.
            if (rmsLicense == rmsLicensePaid) {
                licenseType = LicenseContoller.EnumLicenseType.Paid;
            }
            else if (rmsLicense == rmsLicenseExpired) {
                licenseType = LicenseContoller.EnumLicenseType.TrialExpired;
                trialExpired = true;
            }
            else if (rmsLicense < 0) {
                licenseType = LicenseContoller.EnumLicenseType.Basic;
                trialExpired = false;
            }
            else {
                licenseType = LicenseContoller.EnumLicenseType.Trial;
                trialRemainingDays = rmsLicense;
            }

            // A non-Paid result is checked again with LKC_Check, where LKC_S_OK upgrades Basic,
            // Trial or TrialExpired to Paid; for example, a 12-day trial with a valid registered
            // key reports Paid.
            if (licenseType != LicenseContoller.EnumLicenseType.Paid) { 
                LKC_Initiate('P');
                int ret = LKC_Check();

                if (ret == LKC_S_OK ) {
                    licenseType = LicenseContoller.EnumLicenseType.Paid;
                }
            }
        }        

        public void ActivateTrailVersion() {
            int trailResult = lic_ActivateTrialLicense();
            // Status is re-read only when the native call returns 1; any other result leaves the
            // type unchanged.
            if (trailResult == 1) {
                InitializeLicenseStatus();
            }
        }

        /// <summary>
        /// A locationIndex of 1 registers in this process; any other value hands the ID to an
        /// external executable and passes locationIndex as its server argument.
        /// </summary>
        public void ProcessLicenseRegistration( IntPtr handleParent, int locationIndex, string entitlementId ) {
            try {
                // A null entitlementId throws at the Length check below, the catch absorbs it, and
                // the status is not re-read.
                if (locationIndex == 1) {
                    //マルチMFPの場合、ライセンス登録処理
                    if (entitlementId.Length == 36 &&  checkLinsenceDB(entitlementId) == true) {
                        //エンタイトールメントIDをログファイルに出力
                        writeEntitlmentIDLog(entitlementId);
                        // A 36-character ID whose hash is found in the local database is replaced
                        // by the fixed code before registration; any other ID is registered as
                        // given.
                        entitlementId = LICENSECODE_FOR_ENTITLEMENT_ID;
                    }
                    LKC_Initiate('P');
                    // Any result other than LKC_S_PURCHASED revokes the registration and warns the
                    // user.
                    if (LKC_Register(entitlementId) == LKC_S_PURCHASED) {
                        LKC_Start();
                    } else {
                        LKC_UnRegister();
                        MessageBox.Show(Properties.Resources.ResourceManager.GetString("LicenseCodeError"),
                            Properties.Resources.ResourceManager.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    // Re-read so that LicenseType reflects the outcome; UpdateLicense compares it
                    // with its earlier snapshot.
                    InitializeLicenseStatus();
                } else {
                    //共有サーバの場合、pensoftLicenceRegister.exe の実行
                    Process[] pcsTest = Process.GetProcessesByName("pensoftLicenseRegister");
                    // Starts the executable only if no process with that name is running; if one
                    // is running, the call returns with the status unchanged.
                    if (0 == pcsTest.Length) {
                        ProcessStartInfo psi;
                        psi = new ProcessStartInfo();
                        // Resolved against the current directory, not the assembly folder.
                        psi.FileName = System.IO.Path.Combine(Environment.CurrentDirectory, "pensoftLicenseRegister.exe");
                        // Quotes are removed and trailing backslashes trimmed because the ID is
                        // wrapped in quotes below, and a backslash before the closing quote would
                        // escape it under Windows argument parsing.
                        string quotedEntitlementId = (entitlementId ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\');
                        // Example: handle 0x1A2B, locationIndex 2 and ID abc give /parent 1A2B
                        // /server 2 /eid "abc".
                        psi.Arguments = string.Format("/parent {0} /server {1} /eid \"{2}\"", handleParent.ToString("X"), locationIndex.ToString(), quotedEntitlementId);
                        Process licenseRegisterProcess = Process.Start(psi);
                        
                        // LKC.dllを呼出すとLKC.loaded.lockファイルが作成されて、その影響により、pensoftLicenseRegisterを実行した時に、APPCRASHエラーになる
                        // そのLKC.loaded.lockファイルが削除されると、毎回エラーになるので、実行終了後に、LKC_Initiateを実行して、LKC.dllを呼出してファイルを作成する
                        licenseRegisterProcess.EnableRaisingEvents = true;
                        // The Exited handler re-reads the license status once the executable ends.
                        licenseRegisterProcess.Exited += new EventHandler(Process_Exited);

                        if (licenseRegisterProcess != null) {
                            // Blocks the caller, and with it the dialog flow, until the external
                            // registration finishes.
                            licenseRegisterProcess.WaitForExit();
                        }
                    }
                }
            }
            catch(Exception) {
               
            }
        }
        private void Process_Exited(object sender, System.EventArgs e)
        {
            InitializeLicenseStatus();
        }

        private static LicenseModelService licenseModelService = null;

        /// <summary>
        /// Same caching rule as LicenseContoller.GetInstance: a true createNewInstance replaces the
        /// cached instance, which queries native status again.
        /// </summary>
        public static LicenseModelService GetInstance(bool createNewInstance = false) {
            if (licenseModelService == null) {
                licenseModelService = new LicenseModelService();
            }

            if (licenseModelService != null && createNewInstance) {
                licenseModelService = new LicenseModelService();
            }

            return licenseModelService;
        }

        /// <summary>
        /// check database
        /// </summary>
        /// <returns>bool</returns>
        static bool checkLinsenceDB(string entitlementId) {
            bool rt = false;

            //Hashed form
            string hashedentitlementId = makeHash(entitlementId);

            // The table stores hashes, so the ID is hashed before comparison; makeHash lowercases
            // its input first, which makes the match case-insensitive.
            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder() {
                DataSource = ENTITLEMENT_ID_DATABASE_PATH
            };

            using (SQLiteConnection conn = new SQLiteConnection(stringBuilder.ToString())) {
                conn.Open();

                using (var cmd = new SQLiteCommand(conn)) {
                    // Reads every row and compares column 1, the entitlementID column, stopping at
                    // the first match; an empty table returns false.
                    string strsql = "SELECT * FROM lisencetable";
                    cmd.CommandText = strsql;

                    using (var reader = cmd.ExecuteReader()) {
                        while (reader.Read()) {
                            if (hashedentitlementId == reader.GetValue(1).ToString()) {
                                rt = true;
                                break;
                            }
                        }
                    }
                }
            }

            return rt;
        }

        /// <summary>
        /// make linsence database
        /// </summary>
        static void makeLinsenceDB() {
            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder() {
                DataSource = ENTITLEMENT_ID_DATABASE_PATH
            };

            using (SQLiteConnection conn = new SQLiteConnection(stringBuilder.ToString())) {
                conn.Open();

                //テーブルを作成
                using (SQLiteCommand cmd = new SQLiteCommand(conn)) {
                    // The table is created only if missing, so repeated runs append to it, and an
                    // ID present in two runs is inserted twice.
                    cmd.CommandText = "create table if not exists lisencetable(id integer primary key autoincrement, entitlementID text)";
                    cmd.ExecuteNonQuery();
                }
                //CSVデータを登録
                using (SQLiteCommand cmd = new SQLiteCommand(conn)) {
                    int nFileNum = 0;
                    int nIDNum = 0;
                    // Reads every .csv file in a fixed folder.
                    string[] inputFileArray = System.IO.Directory.GetFiles(@"c:\csvfile", "*.csv");
                    foreach (var fileName in inputFileArray) {
                        nFileNum++;
                        System.IO.StreamReader file = new System.IO.StreamReader(fileName);
                        while (file.EndOfStream == false) {
                            string[] tmpIDText = file.ReadLine().Split(',');
                            // Each line needs at least two comma-separated fields; only a second
                            // field of exactly 36 characters is hashed and inserted.
                            if (tmpIDText[1].Length == 36) {
                                nIDNum++;
                                string hashedentitlementId = makeHash(tmpIDText[1]);
                                string strsql = "insert into lisencetable(entitlementID) values(@entitlementID)";
                                cmd.CommandText = strsql;
                                // One command is reused for every row, so its parameters are
                                // cleared before each insert.
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@entitlementID", hashedentitlementId);
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    // Writes the file and ID counts through the same log writer, overwriting any
                    // entitlement ID logged earlier.
                    writeEntitlmentIDLog(string.Format("nFileNum = {0}, nIDNum = {1}", nFileNum, nIDNum));

                }
            }
        }

        /// <summary>
        /// Hash str
        /// </summary>
        /// <param name="strInput">str</param>
        /// <returns>Hashed str</returns>
        static string makeHash(string strInput) {
            //lower case
            strInput = strInput.ToLower();
            //add saltvalue
            strInput += "AddSalt";
            //starting hash
            byte[] bytesStr = Encoding.UTF8.GetBytes(strInput);
            // Computes SHA-256 of the lowercased, suffixed UTF-8 bytes; the loop below turns its
            // 32 bytes into a 64-character lowercase hex string, the form that is stored in the
            // database.
            byte[] hashBytes = new SHA256CryptoServiceProvider().ComputeHash(bytesStr);

            StringBuilder strSB = new StringBuilder();
            foreach (byte b in hashBytes) {
                strSB.Append(b.ToString("x2"));
            }
            return strSB.ToString();

        }
        /// <summary>
        /// write EntitlmentIDLog
        /// </summary>
        /// <param name="entitlementId">EntitlmentID</param>
        static void writeEntitlmentIDLog( string entitlementId ) {
            // If the Log subfolder under the common application data folder is missing, opening
            // the file throws and the catch skips the write.
            string filepath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleVendor", "Pensoftware") + @"\Log\EnIDLog.txt";
            StreamWriter sw = null;
            FileStream fs = null;
            try {
                // FileMode.Create truncates the file, so it keeps only the last value written.
                fs = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite);
                sw = new StreamWriter(fs);
                sw.WriteLine(entitlementId);
            } catch (Exception) {

            } finally {
                if (sw != null) {
                    sw.Close();
                    sw.Dispose();
                }
                if (fs != null) {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Flow for expired trials, in which the prompt leads to the trial registration window rather
    /// than the basic one.
    /// </summary>
    public class TrialExpiredModelService : BaseModelService {

        public TrialExpiredModelService() {
            this.RegistrationProcessType = Framework.RegistrationProcess.BasicConfirmation;
            // The trial text is fixed to the title and the expired message, since no day count
            // applies.
            this.registrationviewmodel = new ViewModels.BasicRegistrationViewModel { 
                LicenseTrailPeriod = string.Format("{0}        {1}", Properties.Resources.ResourceManager.GetString("TrailLicenseTitle"), Properties.Resources.ResourceManager.GetString("TrailPeriodExpiredValue"))
            };
        }

        public override void LaunchView(Window parent = null, double windowLeftValue = 0) {
            ParentWindow = parent;
            ParentLeftValue = windowLeftValue;

            Framework.Utilities.windowLeftValue = ParentLeftValue;
            LaunchRegistrationProcess();
        }

        /// <summary>
        /// Same loop as BasicModelService, but Yes leads to Trail; Registration has no case here
        /// and falls to the base switch, which ends the flow without a window.
        /// </summary>
        public override void LaunchRegistrationProcess() {
            switch (RegistrationProcessType) {
            case Framework.RegistrationProcess.BasicConfirmation:
                LaunchViewForConfirmation();
                LaunchRegistrationProcess();
                break;
            case Framework.RegistrationProcess.Trail:
                trialRegistrationView = new Views.TrailRegistrationView() { DataContext = registrationviewmodel };
                if (this.ParentWindow != null) {

                    Point pt = Framework.Utilities.GetWindowPosition(ParentLeftValue, new Point(trialRegistrationView.ViewActualHeight, trialRegistrationView.ViewActualWidth), ParentWindow);

                    if (pt.X > 0) {
                        trialRegistrationView.Left = pt.X;
                        trialRegistrationView.Top = pt.Y;
                        trialRegistrationView.WindowStartupLocation = WindowStartupLocation.Manual;
                    } else {
                        trialRegistrationView.Owner = ParentWindow;
                    }
                }

                trialRegistrationView.ShowDialog();
                RegistrationProcessType = registrationviewmodel.SelectedRegistrationProcessType;
                LaunchRegistrationProcess();
                break;

            default:
                base.LaunchRegistrationProcess();
                break;
            }
        }

        private void LaunchViewForConfirmation() {
            MessageBoxResult result = MessageBoxResult.None;
            if (Framework.Utilities.IsWideBoard) {
                Framework.MessageBoxHelper.PrepToPositionMessageBoxOnBoard(ParentWindow);
            }

            string msg;
            {
                    msg = Properties.Resources.ResourceManager.GetString("NeedRegister");
                    result = MessageBox.Show(ParentWindow, msg, Properties.Resources.ResourceManager.GetString("ApplicationTitle"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                    if(MessageBoxResult.Yes == result) {
                        RegistrationProcessType = Framework.RegistrationProcess.Trail;
                    }
                    else {
                        RegistrationProcessType = Framework.RegistrationProcess.Disagree;
                    }
            }
        }
    }

    /// <summary>
    /// Flow for active trials; its own switch handles only Trail.
    /// </summary>
    public class TrialModelService : BaseModelService {
        public TrialModelService() {
            // Neither this switch nor the base switch has a BasicConfirmation case, so a launch
            // from this initial step shows no window.
            this.RegistrationProcessType = Framework.RegistrationProcess.BasicConfirmation;
            // The day count is taken from the shared model service when this launcher is built.
            this.registrationviewmodel = new ViewModels.TrailRegistrationViewModel {
                LicenseTrailPeriod = string.Format( "{0}  {1}", Properties.Resources.ResourceManager.GetString( "TrailLicenseTitle" ),
                string.Format(Properties.Resources.ResourceManager.GetString( "TrailPeriodValue" ), LicenseModelService.GetInstance().trialRemainingDays))
            };
        }

        public override void LaunchView(Window parent = null, double windowLeftValue = 0) {
            ParentWindow = parent;
            ParentLeftValue = windowLeftValue;

            LaunchRegistrationProcess();
        }

        public override void LaunchRegistrationProcess() {
            switch(RegistrationProcessType) {
                case Framework.RegistrationProcess.Trail:
                    trialRegistrationView = new Views.TrailRegistrationView() { DataContext = registrationviewmodel };
                    if (this.ParentWindow != null) {
                        Point pt = Framework.Utilities.GetWindowPosition(ParentLeftValue, new Point(trialRegistrationView.ViewActualHeight, trialRegistrationView.ViewActualWidth), ParentWindow );
                        if (pt.X > 0) {
                            trialRegistrationView.Left = pt.X;
                            trialRegistrationView.Top = pt.Y;
                            trialRegistrationView.WindowStartupLocation = WindowStartupLocation.Manual;
                        } else {
                            trialRegistrationView.Owner = ParentWindow;
                        }
                    }

                    trialRegistrationView.ShowDialog();
                    RegistrationProcessType = registrationviewmodel.SelectedRegistrationProcessType;
                    LaunchRegistrationProcess();
                    break;

                default:
                    base.LaunchRegistrationProcess();
                    break;
            }
        }
    }
}
