/*
 * Turns the process arguments into launch options. Each token is compared case-insensitively
 * against the flag names. Request flags choose which window opens, while every other flag only
 * arms a pending context, so the next unmatched token becomes its value in HandleValue. Some
 * values land in fields read by the launchers, and others are pushed straight into Utilities,
 * Globals and DpiChangeProtector.
 */
using Applications.MailMemberUI.Implementation;
using System;
using System.Collections.Generic;

namespace Applications.MailMemberUI
{
    using Libraries.UI.Framework;

    public class CommandlineArgHandler
    {
        #region commands

        private const string CREATE_MAIL = "-create";
        private const string MAIL_SETTINGS = "-settings";
        private const string ADDRESS_BOOK = "-address";
        private const string PARENT = "-parent";
        private const string MAIL_SETTINGS_PATH = "-spath";
        private const string ADDRESS_BOOK_PATH = "-apath";
        private const string ATTATCHMENT_PATH = "-attpath";
        private const string SCALE = "-scale";
        private const string MONITOR_INDEX = "-xpos";
        private const string LICENSE_TYPE = "-license";
        private const string MAIN_TAB_LEFT_VALUE = "-left";
        private const string SOFT_KEYBOARD = "-keyboard";
        private const string GMAIL_TIMEOUT = "-timeout";

        public enum REQUEST_TYPE
        {
            CREATE = 0x00,
            SETTINGS = 0x01,
            ADDRESS = 0x02
        }

        private enum CONTEXT
        {
            ADDRESS = 0x00,
            SETTINGS = 0x01,
            ATTACHMENT = 0x02,
            PARENT = 0x03,
            SCALE = 0x04,
            MONITOR_INDEX = 0x05,
            NONE = 0x06,
            LICENSE = 0x07,
            MAIN_TAB_LEFT_VALUE = 0x08,
            SOFT_KEYBOARD = 0x09,
            GMAIL_TIMEOUT = 10
        }

        #endregion commands

        public string addressBookPath;
        public string settingsPath;
        public string attatchmentPath;
        /// <summary>
        /// Starts as ADDRESS, so with no request flag the address book opens; when several request
        /// flags are given, the last one wins.
        /// </summary>
        public REQUEST_TYPE requestType = REQUEST_TYPE.ADDRESS;
        public IntPtr parentWindow = IntPtr.Zero;
        private CONTEXT context = CONTEXT.NONE;
        /// <summary>
        /// -1 means no monitor was passed, and the launchers position windows manually only when
        /// this differs from -1.
        /// </summary>
        public int monitorIndex = -1; 
        public double mainTabLeftValue;

        public CommandlineArgHandler(string[] commandLineArgs)
        {
            List<string> args = new List<string>(commandLineArgs);
            // Example: "-create -apath book.xml -parent 1A2B" sets requestType to CREATE,
            // addressBookPath to "book.xml" and parentWindow to 0x1A2B (6699). A value token that
            // equals a flag name is read as that flag, not as a value.
            foreach (string command in args)
            {
                switch (command.ToLowerInvariant())
                {
                    case CREATE_MAIL:
                        this.requestType = REQUEST_TYPE.CREATE; 
                        break;

                    case MAIL_SETTINGS:
                        this.requestType = REQUEST_TYPE.SETTINGS;
                        break;

                    case ADDRESS_BOOK:
                        this.requestType = REQUEST_TYPE.ADDRESS;
                        break;

                    case SCALE:
                        context = CONTEXT.SCALE;
                        break;

                    case MAIL_SETTINGS_PATH:
                        context = CONTEXT.SETTINGS;
                        break;

                    case ADDRESS_BOOK_PATH:
                        context = CONTEXT.ADDRESS;
                        break;

                    case ATTATCHMENT_PATH:
                        context = CONTEXT.ATTACHMENT;
                        break;

                    case PARENT:
                        context = CONTEXT.PARENT;
                        break;
                    case MONITOR_INDEX:
                        context = CONTEXT.MONITOR_INDEX;
                        break;

                    case LICENSE_TYPE:
                        context = CONTEXT.LICENSE;
                        break;

                    case MAIN_TAB_LEFT_VALUE:
                        context = CONTEXT.MAIN_TAB_LEFT_VALUE;
                        break; 

                    case SOFT_KEYBOARD:
                        context = CONTEXT.SOFT_KEYBOARD;
                        break;

                    case GMAIL_TIMEOUT:
                        context = CONTEXT.GMAIL_TIMEOUT;
                        break;

                    default:
                        this.HandleValue(command);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs for every token that is not a flag. The switch has no NONE case, so a value with no
        /// pending flag is dropped. Context is reset afterwards, so each flag consumes exactly one
        /// following token.
        /// </summary>
        private void HandleValue(string command)
        {
            switch (this.context)
            {
                case CONTEXT.ADDRESS:
                    this.addressBookPath = command;
                    break;

                case CONTEXT.SETTINGS:
                    this.settingsPath = command;
                    break;

                case CONTEXT.ATTACHMENT:
                    this.attatchmentPath = command;
                    break;

                case CONTEXT.PARENT:
                    // The handle is read as hexadecimal without a "0x" prefix, and a token that is
                    // not hex makes int.Parse throw out of the constructor.
                    this.parentWindow = new IntPtr(int.Parse(command, System.Globalization.NumberStyles.HexNumber));
                    break;

                case CONTEXT.SCALE:
                    // The scale value is applied only on a 4K primary screen and is otherwise
                    // consumed and ignored. It is read as a double for the menu size and as an int
                    // level (1 to 3, matched in Globals.GetCurrentScalingFactor) for the scale
                    // factor.
                    if (Globals.CheckIs4KResolution() == true)
                    {
                        DpiChangeProtector.MenuSize = Convert.ToDouble(command);
                        Utilities.MenuSize4K = DpiChangeProtector.MenuSize;
                        Globals.SetScaleFactor(Convert.ToInt32(command));
                    }                   
                    break;

                case CONTEXT.LICENSE:
                    Utilities.LicenseType = command;
                    break;

                case CONTEXT.MONITOR_INDEX:
                    this.monitorIndex = Convert.ToInt32(command);
                    // Any value other than -1 sets Utilities.IsWideBoard.
                    if(this.monitorIndex != -1)
                    {
                        Utilities.IsWideBoard = true;
                    }
                    break;

                case CONTEXT.MAIN_TAB_LEFT_VALUE:
                    // 019 passes its Margin.Left, a double, in invariant notation.
                    this.mainTabLeftValue = double.Parse(command, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case CONTEXT.SOFT_KEYBOARD:
                    Utilities.UseSoftKeyBoard = Convert.ToBoolean(command);
                    break;

                case CONTEXT.GMAIL_TIMEOUT:
                    // Unlike the left value, this is parsed with the current thread culture, which
                    // App sets before building this handler, so the decimal separator must match
                    // that culture.
                    Utilities.GMAILTimeOutValue = Convert.ToDouble(command);
                    break;
            }

            this.context = CONTEXT.NONE;
        }
    }
}
