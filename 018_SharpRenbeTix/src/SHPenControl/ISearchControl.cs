/*
 * Declares how a searchable control reports its SearchTypes kind and extracts text from an object.
 */
using Sharp.RenbeTix.SHPenDataAccess.Types;

namespace Sharp.RenbeTix.SHPenControl
{
	internal interface ISearchControl
	{
		SearchTypes SearchType { get; }
		string GetSearchText(object sentence);
	}
}
