/*
 * Names the down, move and up phases for mouse, stylus and touch, plus touch frame-report
 * variants; None is last at 12, so default(EventType) is MouseDown.
 */
using System.Windows;

using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenData;


namespace Sharp.RenbeTix.ElnoVo.Note
{
	public enum EventType
	{
		MouseDown,
		MouseMove,
		MouseUp,
		StylusDown,
		StylusMove,
		StylusUp,
		TouchDown,
		TouchMove,
		TouchUp,
		TouchDownFrameReport,
		TouchMoveFrameReport,
		TouchUpFrameReport,
		None
	}
}
