/*
 * Declares a queued data message that returns an adjusted message queue and runs itself.
 */
using System.Collections.Generic;

namespace Sharp.RenbeTix.SHPenDataAccess
{
	internal interface IDataMessage
	{
		Queue<IDataMessage> Adjust(Queue<IDataMessage> queue);
		void Run();
	}
}
