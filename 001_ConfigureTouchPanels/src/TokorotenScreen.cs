using System.ComponentModel;

namespace ConfigureTouchPanels
{
    /// <summary>
    /// One monitor in the left-to-right layout, with the flag whether it is used as a touch panel.
    /// </summary>
    public class TokorotenScreen : INotifyPropertyChanged
    {
        private bool isTouchScreen;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged, so that a change made in code (Clear all) shows in the checkbox.
        /// </summary>
        public bool IsTouchScreen
        {
            get
            {
                return this.isTouchScreen;
            }

            set
            {
                if (this.isTouchScreen != value)
                {
                    this.isTouchScreen = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsTouchScreen)));
                }
            }
        }

        public System.Windows.Forms.Screen Screen { get; set; }

        /// <summary>
        /// 1-based position in the left-to-right order.
        /// </summary>
        public int ScreenId { get; set; }
    }
}
