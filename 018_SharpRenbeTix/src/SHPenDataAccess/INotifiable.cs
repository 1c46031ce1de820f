/*
 * Declares a single parameterless Notify callback for internal data-access objects.
 */
namespace Sharp.RenbeTix.SHPenDataAccess
{
	internal interface INotifiable
	{
		void Notify();
	}
}
