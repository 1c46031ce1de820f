using System;

namespace PenSoft
{
    /// <summary>
    /// How the multi-touch canvas tells pan, pinch zoom and rotation apart.
    /// </summary>
    [Serializable]
    public class GuestureTuningSettings
    {
        public double GestureTranslationThreshold { get; set; }
        public double GestureExpansionThreshold { get; set; }
        public double MinScaleChangeToDecideOnPinchZoom { get; set; }
        public double MinOffsetChangeToDecideOnPan { get; set; }
        public double MinRotationChangeToDecideOnObjectRotation { get; set; }
        public int SuccessiveIterationsForFavoringSingleOperationForPage { get; set; }
        public int SuccessiveIterationsForFavoringSingleOperationForObjectSelection { get; set; }
        public int MinNumberOfActivePointsRequiredToIgonoreGesture { get; set; }
        public bool EnableInertia { get; set; }

        /// <summary>
        /// The canvas's own defaults.
        /// </summary>
        public GuestureTuningSettings()
        {
            GestureTranslationThreshold = 20;
            GestureExpansionThreshold = 20;
            MinScaleChangeToDecideOnPinchZoom = 0.003;
            MinOffsetChangeToDecideOnPan = 5;
            MinRotationChangeToDecideOnObjectRotation = 0.75;
            SuccessiveIterationsForFavoringSingleOperationForPage = 4;
            SuccessiveIterationsForFavoringSingleOperationForObjectSelection = 2;
            MinNumberOfActivePointsRequiredToIgonoreGesture = 30;
            EnableInertia = false;
        }
    }

    /// <summary>
    /// How long a press must last to count as a long press, in milliseconds.
    /// </summary>
    [Serializable]
    public class LongPressTimerInterval
    {
        public int Interval { get; set; }

        public LongPressTimerInterval()
        {
            Interval = 1500;
        }

        public LongPressTimerInterval(LongPressTimerInterval interval)
        {
            Interval = interval.Interval;
        }
    }

    /// <summary>
    /// How far a press may move and still count as a long press.
    /// </summary>
    [Serializable]
    public class MovingThreshold
    {
        public MovingThreshold()
        {
        }

        public MovingThreshold(MovingThreshold threshold)
        {
        }
    }
}
