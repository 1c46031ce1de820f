using System;

namespace Libraries.ModelServices.Interfaces
{
    /// <summary>
    /// A model service handed to the launchers and view models.
    /// </summary>
    public interface IService : IDisposable
    {
    }
}
