using Model;
using SyriNex.BusinessLogic.DataFlow.DataProvider;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.Factory
{
    /// <summary>
    /// Creates the repository and the provider that fills it for one option instance.
    /// </summary>
    public interface IDataFactory<T>
    {
        IObservableRepository<T> CreateRepository(int optionInstaceId);

        IOIDependendDataProvider<T> CreateProvider(TradeBoxBasic tradeBox, IObservableRepository<T> repository);
    }
}
