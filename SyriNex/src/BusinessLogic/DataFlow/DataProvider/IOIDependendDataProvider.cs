using System.Threading.Tasks;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
    /// <summary>
    /// Fills a repository with the data of one option instance. The start and stop tasks are
    /// returned unstarted; the caller runs them in order.
    /// </summary>
    public interface IOIDependendDataProvider<T>
    {
        int OptionInstanceId { get; }

        IObservableRepository<T> Repository { get; }

        Task GetStartAsync();

        Task GetStopAsync();
    }
}
