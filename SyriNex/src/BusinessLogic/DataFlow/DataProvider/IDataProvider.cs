using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
    /// <summary>
    /// Mirrors one stream of the provider into a repository.
    /// </summary>
    public interface IDataProvider<T>
    {
        IObservableRepository<T> Repository { get; }

        void StartReceivingData();
    }
}
