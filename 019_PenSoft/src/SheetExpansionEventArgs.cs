using SquareMenu;
using System.Windows;

namespace PenSoft
{
	/// <summary>
	/// Events for Sheets Sub menu
	/// </summary>
	public class SheetExpansionEventArgs : BaseSMSubmenuPropertyChangedEventArgs
	{
		private bool fitOrPercent;
		/// <summary>
		/// Gets/Sets Fit or Percent 
		/// true = Fit
		/// false = Percent
		/// </summary>
		public bool FitOrPercent
		{
			get { return fitOrPercent; }
			set { fitOrPercent = value; }
		}

		private PanWindowControl.SheetExpansionEventMode sheetExpansionEventMode = PanWindowControl.SheetExpansionEventMode.None;
		/// <summary>
		/// Gets/Sets setExpansion Event Mode
		/// </summary>
		public PanWindowControl.SheetExpansionEventMode SheetExpansionEventMode
		{
			get { return sheetExpansionEventMode; }
			set { sheetExpansionEventMode = value; }
		}

		/// <summary>
		/// Size.Empty is the default, so a handler should check IsEmpty before reading Width or
		/// Height.
		/// </summary>
		private Size screenSize = Size.Empty;
		/// <summary>
		/// Gets/Sets Screen Size
		/// </summary>
		public Size ScreenSize
		{
			get { return screenSize; }
			set { screenSize = value; }
		}

		/// <summary>
		/// SheetExpansionEventArgs constructor
		/// </summary>
		public SheetExpansionEventArgs() : base(SMSubmenuEventArgsType.SheetExpansion)
		{
		}

		/// <summary>
		/// SheetExpansionEventArgs constructor with SheetExpansionEventargs arguement
		/// </summary>
		/// <param name="sheetpropertyEventArgs"></param>
		public SheetExpansionEventArgs(SheetExpansionEventArgs sheetpropertyEventArgs)
			: base(SMSubmenuEventArgsType.SheetExpansion)
		{
			// Only IsClosing is taken from the source; FitOrPercent, SheetExpansionEventMode and
			// ScreenSize keep their defaults (false, None, Size.Empty) and must be set again by
			// the caller.
			this.IsClosing = sheetpropertyEventArgs.IsClosing;
		}
	}
}
