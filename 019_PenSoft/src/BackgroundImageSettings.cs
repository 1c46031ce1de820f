/*
 * Holds the path of a background image file and how that image is fitted, as two read-write
 * properties. The parameterless constructor leaves the path empty and the fit type at its default.
 */
using Sharp.RenbeTix.SHPenData.Types;

namespace PenSoft
{
	/// <summary>
	/// Background Image Settings
	/// </summary>
	public class BackgroundImageSettings
	{
        FitTypes fitType;
		private string filePath = string.Empty;
		public string ImageFilePath
		{
			get { return filePath; }
			set { filePath = value; }
		}
        public FitTypes ImageFitType
        {
            get { return fitType; }
            set { fitType = value; }
        }

		public BackgroundImageSettings ()
		{
		}

        public BackgroundImageSettings(string filepath, FitTypes imgFitType)
		{
			this.ImageFilePath = filepath;
            this.ImageFitType = imgFitType;
		}
	}
}
