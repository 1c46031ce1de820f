/*
 * Declares an internal page contract that returns a RequestQuery for a provisional reorder to an
 * index.
 */
using Sharp.RenbeTix.SHPenDataAccess;

namespace Sharp.RenbeTix.SHPenControl
{
	internal interface IPageOperator
	{
		RequestQuery ProvisionalReorder(int index);
	}
}
