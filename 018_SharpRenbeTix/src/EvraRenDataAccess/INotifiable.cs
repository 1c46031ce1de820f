namespace Sharp.RenbeTix.EvraRenDataAccess
{
	internal interface INotifiable
	{
		void Notify();
	}
}
