/*
 * Creates the SOI parts used by the ProviderBinder<SoiModel> built in DataService. Each repository
 * it creates is a new, empty observable repository. Each provider it creates is an SoiDataProvider
 * that fills a given repository from the shared updater provider for the trade box's option
 * instance, using the lot amount passed in.
 */
using CA.Framework.Trading;
using Model.ClientModels;
using SyriNex.BusinessLogic.DataFlow.DataProvider;
using SyriNex.BusinessLogic.DataFlow.Repository;
using SyriNex.BusinessLogic;

namespace SyriNex.BusinessLogic.DataFlow.Factory
{
    public class SoiDataFactory : IDataFactory<SoiModel>
    {
        public readonly IClientUpdaterProviderServices provider;
        public double LotAmount { get; private set; }

        public SoiDataFactory(IClientUpdaterProviderServices clientUpdaterProvider, double lotAmount)
        {
            LotAmount = lotAmount;
            provider = clientUpdaterProvider;
        }

        public IObservableRepository<SoiModel> CreateRepository(int optionInstaceId)
        {
            // The option instance id is not used, so every call returns a new, unrelated
            // repository.
            return new ObservableRepository<SoiModel>();
        }

        public IOIDependendDataProvider<SoiModel> CreateProvider(Model.TradeBoxBasic tradeBox, IObservableRepository<SoiModel> repository)
        {
            // The option instance comes from tradeBox.OptionInstanceID, and every provider gets
            // the same LotAmount.
            return new SoiDataProvider(provider,repository, tradeBox.OptionInstanceID, LotAmount);
        }
    }
}
