using Sharp.RenbeTix.EvraRenDataAccess;

namespace Sharp.RenbeTix.EvraRenControl
{
	internal interface IPageOperator
	{
		/// <summary>
		/// Returns a query rather than applying the move, so the caller decides when the reorder
		/// runs.
		/// </summary>
		RequestQuery ProvisionalReorder(int index);
	}
}
