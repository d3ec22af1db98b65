using Model;
using Model.ClientModels;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow
{
    /// <summary>
    /// The streamed data of a session (trade boxes, trade actions, candles and SOI lists), each in
    /// an observable repository.
    /// </summary>
    public interface IDataService
    {
        void InitializeSettings(string traderId, ProviderConfigurationData configData, int maxCandles, int historyPageSize);

        void Connect();

        void Disconnect();

        IObservableRepository<TradeBoxBasic> GetTradeBoxRepository();

        IObservableRepository<TradeActionBasic> GetTradeActionRepository();

        IObservableRepository<Candle> GetCandleRepository(object requester, TradeBoxBasic tradeBox, int width);

        IObservableRepository<SoiModel> GetSoiRepository(object requester, TradeBoxBasic tradeBox);
    }
}
