using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace PenSoft
{
	/// <summary>
	/// Interaction logic for ZoomSliderControl.xaml
	/// </summary>
	public partial class ZoomSliderControl : UserControl
	{
		#region Variable Declaration

		/// <summary>
		/// One instance is reused for every change, so a subscriber that keeps the args sees Value
		/// change on the next slider move.
		/// </summary>
		private ZoomPropertyEventArgs zoomPropEvents = new ZoomPropertyEventArgs();
		#endregion

		#region Constructor

		/// <summary>
		///  Initialize a new instance of a ZoomSliderControl 
		/// </summary>
		public ZoomSliderControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Event Handler event to raise if Slider Value changes
		/// </summary>
		public event EventHandler<ZoomPropertyEventArgs> SliderValueChanged;

		#endregion

		#region Private methods

		/// <summary>
		/// This method invoked when ValueChanged event is triggered
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			zoomPropEvents.Value = e.NewValue;
			// ValueChanged can fire while InitializeComponent is still applying slider properties,
			// before the text box field is set, so this null check is needed.
			if (txtSliderValue != null)
			{
				// The current culture is used, so the decimal separator follows the user's locale.
				this.txtSliderValue.Text = e.NewValue.ToString(CultureInfo.CurrentCulture);
			}
			if (this.SliderValueChanged != null)
			{
				this.SliderValueChanged(this, zoomPropEvents);
			}
		}
		#endregion
	}
}
