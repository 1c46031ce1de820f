/*
 * Holds the tool's options as flags that raise change notifications through Notify. Several flags
 * form complementary pairs: HideSettingsIcon/DisplaySettingsIcon,
 * IsBackUpDataOpened/IsBackUpDataDiscarded and IsDataToBeRemoved/IsDataNotToBeRemoved. Setting one
 * side of a pair writes the opposite value into the other side's field. Two switches,
 * DisableToOpenBackUpData and ConfirmToSaveDiscarded, reset a dependent choice when turned off.
 * Both constructors assign through the setters, so these rules run during construction as well.
 */
using CustomizeSettingsTool.Framework;
using Libraries.UI.Framework;
using System;
using System.Xml.Serialization;

namespace CustomizeSettingsTool.Models
{
    /// <summary>
    /// XmlSerializer fills public properties through their setters, so loading a file replays the
    /// pair rules below. Within each pair, whichever element is read last decides both values.
    /// </summary>
    [Serializable]
    public class CustomSettings: BaseEntity
    {
        /// <summary>
        /// Hide settings icon flag
        /// </summary>
        [XmlElement("HideSettingsIcon")]
        bool hideSettingsIcon;

        /// <summary>
        /// Disable to open back up data flag
        /// </summary>
        [XmlElement("DisableToOpenBackUpData")]
        bool disableToOpenBackUpData;

        /// <summary>
        /// is back up data opened flag
        /// </summary>
        [XmlElement("IsBackUpDataOpened")]
        bool isBackUpDataOpened;

        /// <summary>
        /// is back up data discarded flag
        /// </summary>
        [XmlElement("IsBackUpDataDiscarded")]
        bool isBackUpDataDiscarded;

        /// <summary>
        /// disable to save file in PC flag
        /// </summary>
        [XmlElement("DisableToSaveFileInPC")]
        bool disableToSaveFileInPC;

        /// <summary>
        /// disable to save swsx or swso in pc flag
        /// </summary>
        [XmlElement("DisableToSaveSwsxORSwso")]
        bool disableToSaveSwsxORSwso;

        /// <summary>
        /// Confirm to save file discarded flag
        /// </summary>
        [XmlElement("ConfirmToSaveDiscarded")]
        bool confirmToSaveDiscarded;

        /// <summary>
        /// Is data to be removed flag
        /// </summary>
        [XmlElement("IsDataToBeRemoved")]
        bool isDataToBeRemoved;

        /// <summary>
        /// Is data not to be removed flag
        /// </summary>
        [XmlElement("IsDataNotToBeRemoved")]
        bool isDataNotToBeRemoved;

        /// <summary> Display settings icon flag </summary>
        [XmlElement("DisplaySettingsIcon")]
        bool displaySettingsIcon;

        /// <summary> Confirm to disable hardware accelaration flag </summary>
        [XmlElement("ConfirmToDisableHardwareAccelaration")]
        bool confirmToDisableHardwareAccelaration;

        /// <summary>
        /// Keeps DisplaySettingsIcon the inverse of this flag: setting true stores hide=true and
        /// display=false.
        /// </summary>
        public bool HideSettingsIcon
        {
            get { return hideSettingsIcon; }
            set
            {
                hideSettingsIcon = value;
                displaySettingsIcon = !value;
                Notify("HideSettingsIcon");
            }
        }

        /// <summary>
        /// Turning this off also forces IsBackUpDataOpened to false, whose setter then makes
        /// IsBackUpDataDiscarded true. Turning it on leaves that pair unchanged.
        /// </summary>
        public bool DisableToOpenBackUpData
        {
            get { return disableToOpenBackUpData; }
            set
            {
                disableToOpenBackUpData = value;
                Notify("DisableToOpenBackUpData");

                if (!value)
                {
                    IsBackUpDataOpened = value;
                }
            }
        }

        /// <summary>
        /// Forms an exclusive pair with IsBackUpDataDiscarded. Each setter stores the opposite
        /// value into the other's field and raises both notifications, so bindings to either name
        /// refresh together.
        /// </summary>
        public bool IsBackUpDataOpened
        {
            get { return isBackUpDataOpened; }
            set
            {
                isBackUpDataOpened = value;
                isBackUpDataDiscarded = !value;
                Notify("IsBackUpDataOpened");
                Notify("IsBackUpDataDiscarded");
            }
        }

        /// <summary>
        /// Mirrors IsBackUpDataOpened; for example, setting true gives opened=false and
        /// discarded=true.
        /// </summary>
        public bool IsBackUpDataDiscarded
        {
            get { return isBackUpDataDiscarded; }
            set
            {
                isBackUpDataDiscarded = value;
                isBackUpDataOpened = !value;
                Notify("IsBackUpDataDiscarded");
                Notify("IsBackUpDataOpened");
            }
        }

        public bool DisableToSaveFileInPC
        {
            get { return disableToSaveFileInPC; }
            set
            {
                disableToSaveFileInPC = value;
                Notify("DisableToSaveFileInPC");
            }
        }

        public bool DisableToSaveSwsxORSwso
        {
            get { return disableToSaveSwsxORSwso; }
            set
            {
                disableToSaveSwsxORSwso = value;
                Notify("DisableToSaveSwsxORSwso");
            }
        }

        /// <summary>
        /// Turning this off forces IsDataNotToBeRemoved to false, which makes IsDataToBeRemoved
        /// true. Turning it on keeps the current choice.
        /// </summary>
        public bool ConfirmToSaveDiscarded
        {
            get { return confirmToSaveDiscarded; }
            set
            {
                confirmToSaveDiscarded = value;
                Notify("ConfirmToSaveDiscarded");

                if (!value)
                {
                    IsDataNotToBeRemoved = value;
                }
            }
        }

        /// <summary>
        /// Forms an exclusive pair with IsDataNotToBeRemoved; both setters raise the same two
        /// notifications.
        /// </summary>
        public bool IsDataToBeRemoved
        {
            get { return isDataToBeRemoved; }
            set
            {
                isDataToBeRemoved = value;
                isDataNotToBeRemoved = !value;
                Notify("IsDataToBeRemoved");
                Notify("IsDataNotToBeRemoved");
            }
        }

        public bool IsDataNotToBeRemoved
        {
            get { return isDataNotToBeRemoved; }
            set
            {
                isDataNotToBeRemoved = value;
                isDataToBeRemoved = !value;
                Notify("IsDataToBeRemoved");
                Notify("IsDataNotToBeRemoved");
            }
        }

        /// <summary> Display settings icon flag </summary>
        public bool DisplaySettingsIcon
        {
            get { return displaySettingsIcon; }
            set
            {
                // Stores the inverse in hideSettingsIcon and notifies both names, keeping this
                // pair consistent with HideSettingsIcon.
                displaySettingsIcon = value;
                hideSettingsIcon = !value;
                Notify("DisplaySettingsIcon");
                Notify("HideSettingsIcon");
            }
        }

        /// <summary> Confirm to disable hardware accelaration flag </summary>
        public bool ConfirmToDisableHardwareAccelaration
        {
            get { return confirmToDisableHardwareAccelaration; }
            set
            {
                confirmToDisableHardwareAccelaration = value;
                Notify("ConfirmToDisableHardwareAccelaration");
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CustomSettings()
        {
            // Each default goes through its setter, so every assignment also updates its partner.
            // Within a pair, the later assignment decides the final values.
            this.HideSettingsIcon = false;
            this.DisableToOpenBackUpData = false;
            this.DisableToSaveFileInPC = false;
            this.DisableToSaveSwsxORSwso = false;
            this.ConfirmToSaveDiscarded = false;
            // IsBackUpDataOpened=false already makes discarded true, and the next line sets the
            // same state again.
            this.IsBackUpDataOpened = false;
            this.IsBackUpDataDiscarded = true;
            // The constructor ends with data removal chosen, backup discarded and the settings
            // icon displayed.
            this.IsDataToBeRemoved = true;
            this.IsDataNotToBeRemoved = false;

            this.DisplaySettingsIcon = true;
            this.ConfirmToDisableHardwareAccelaration = false;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="settingsData"> settings data</param>
        public CustomSettings(CustomSettings settingsData)
        {
            // Copies through the setters in this order. The resets triggered by a false
            // DisableToOpenBackUpData or ConfirmToSaveDiscarded happen first and are then
            // overwritten by the source's pair values copied afterwards.
            this.HideSettingsIcon = settingsData.HideSettingsIcon;
            this.DisableToOpenBackUpData = settingsData.DisableToOpenBackUpData;
            this.DisableToSaveFileInPC = settingsData.DisableToSaveFileInPC;
            this.DisableToSaveSwsxORSwso = settingsData.DisableToSaveSwsxORSwso;
            this.ConfirmToSaveDiscarded = settingsData.ConfirmToSaveDiscarded;
            this.IsBackUpDataOpened = settingsData.isBackUpDataOpened;
            this.IsBackUpDataDiscarded = settingsData.IsBackUpDataDiscarded;
            this.isDataToBeRemoved = settingsData.isDataToBeRemoved;
            // This setter rewrites isDataToBeRemoved as its opposite. For example, a source with
            // IsDataNotToBeRemoved false ends with IsDataToBeRemoved true, whatever the field copy
            // above stored.
            this.IsDataNotToBeRemoved = settingsData.IsDataNotToBeRemoved;

            // DisplaySettingsIcon is copied after HideSettingsIcon and overrides it, which gives
            // the same result when the source pair is consistent.
            this.DisplaySettingsIcon = settingsData.DisplaySettingsIcon;
            this.ConfirmToDisableHardwareAccelaration = settingsData.ConfirmToDisableHardwareAccelaration;
        }
    }
}
