/*
 * Handler that receives a list of page indexes and an operation name.
 */
using System.Collections.Generic;

namespace PenSoft
{
	public delegate void MultiOperationEventHandler(List<int> pageIndexes, string operation);
}
