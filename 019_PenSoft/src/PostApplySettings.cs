/*
 * Holds menu style, touch pen mode, language and 4K menu size, defaulted from feature, pen and
 * culture checks or copied from another instance.
 */
using System;
using System.Xml.Serialization;
namespace PenSoft
{
	public class PostApplySettings
	{
		public MenuStyle MenuStyle { get; set; }
		public UseActivePen TouchPenMode { get; set; }
		public bool IsNeededSaveTouchPenMode { get; set; }
		public string LanguageSelected { get; set; }
		public MenuSize4K Menusize4K { get; set; }

		public PostApplySettings()
		{
			// Square menu is the default; the education feature check returning "1" switches it to
			// the classic menu.
			this.MenuStyle = MenuStyle.SquareMenu;
			if (Globals.CheckEducationFeature().Equals("1"))
			{
				this.MenuStyle = MenuStyle.ClassicMenu;
			}

			TouchPenMode = UseActivePen.UseTouchPen;
			// Touch pen use is kept only while an active pen model is connected.
			if (!Globals.IsActivePenModelConnected())
			{
				TouchPenMode = UseActivePen.DonotUseActivePen;
			}

			IsNeededSaveTouchPenMode = false;
			Menusize4K = MenuSize4K.Large;
			LanguageSelected = ExternalCultureSetting.GetCultureInfo();
		}

		public PostApplySettings(PostApplySettings copySettings)
		{
			this.MenuStyle = copySettings.MenuStyle;
			TouchPenMode = copySettings.TouchPenMode;
			LanguageSelected = copySettings.LanguageSelected;
			Menusize4K = copySettings.Menusize4K;
		}
	}
}
