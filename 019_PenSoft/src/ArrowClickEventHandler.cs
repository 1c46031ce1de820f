/*
 * Signature for arrow click handlers, which receive only the sender.
 */
namespace PenSoft
{
	public delegate void ArrowClickEventHandler(object sender);
}
