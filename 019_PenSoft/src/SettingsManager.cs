/*
 * Wraps ApplicationSettings for XML serialization under an ApplicationSettings element; copying
 * builds a new ApplicationSettings from the source's.
 */
using System;
using System.Xml.Serialization;

namespace PenSoft
{
	[Serializable]
	public class SettingsManager
	{
		public SettingsManager()
		{
			PensoftAppSettings = new ApplicationSettings();
		}

		public SettingsManager(SettingsManager copySettings)
		{
			PensoftAppSettings = new ApplicationSettings(copySettings.PensoftAppSettings);
		}

		[XmlElement("ApplicationSettings")]
		public ApplicationSettings PensoftAppSettings { get; set; }
	}
}
