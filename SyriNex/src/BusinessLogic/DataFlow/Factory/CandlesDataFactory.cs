/*
 * Builds candle repositories and providers for one candle width, carrying that width, the candle
 * limit and the history page size into every object it creates. CreateRepository ignores the id it
 * receives. CreateProvider casts its repository to CandleRepository, so it expects one made by
 * CreateRepository.
 */
using CA.Framework.Trading;
using Model;
using SyriNex.BusinessLogic.DataFlow.DataProvider;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.Factory
{
  public class CandlesDataFactory : IDataFactory<Candle>
  {
    private readonly IClientUpdaterProviderServices provider;

    public int CandleWidth { get; private set; }
    public int MaxCandles { get; private set; }
    public int HistoryPageSize { get; private set; }

    public CandlesDataFactory(IClientUpdaterProviderServices clientUpdater, int candleWidth, int maxCandles,
      int historyPageSize)
    {
      provider= clientUpdater;
      CandleWidth = candleWidth;
      MaxCandles = maxCandles;
      HistoryPageSize = historyPageSize;
    }

    public IObservableRepository<Candle> CreateRepository(int optionInstaceId)
    {
      return new CandleRepository(MaxCandles, CandleWidth);
    }

    public IOIDependendDataProvider<Candle> CreateProvider(TradeBoxBasic tradeBox, IObservableRepository<Candle> repository)
    {
      // The provider takes its instance id and ticker from the trade box and its page size from
      // this factory.
      return new CandlesDataProvider(provider, (CandleRepository) repository,
        tradeBox.OptionInstanceID, tradeBox.Ticker, HistoryPageSize);   
    }
  }
}
