/*
 * Keeps the list of trade actions and three running totals over the Opened ones, exposed as
 * properties that raise PropertyChanged. Add and Remove run through the dispatcher. Add ignores an
 * item whose TradeActionID is already present, and bulk Add is refused. Update, Remove and
 * qualifying Adds recompute all three totals by scanning every item. Update also detects a move
 * from Opened to Closed or Sold and raises OnTradeActionFinished for it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Model;
using SyriNex.Utils;
using System.ComponentModel;

namespace SyriNex.BusinessLogic.DataFlow.Repository
{
    public class TradeActionRepository : ObservableRepository<TradeActionBasic>, INotifyPropertyChanged
    {
        private double floatingAmount;
        private double floatingPl;
        private double totalInvestment;

        private IObservableRepository<TradeBoxBasic> tradeBoxRepository;

        public delegate void TradeActionFinishedHandler(object sender, TradeActionBasic tradeAction);

        public event TradeActionFinishedHandler OnTradeActionFinished;
        public event PropertyChangedEventHandler PropertyChanged;

        private object LockObject = new object();

        public TradeActionRepository()
        {
            // The trade box repository is fetched from the application services when this
            // repository is constructed.
            tradeBoxRepository = AppController.Services.Data.GetTradeBoxRepository();
        }

        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public double FloatingAmount
        {
            get
            {
                return floatingAmount;
            }
            set
            {
                floatingAmount = value;
                RaisePropertyChanged("FloatingAmount");
            }
        }

        public double FloatingPl
        {
            get
            {
                return floatingPl;
            }
            set
            {
                floatingPl = value;
                RaisePropertyChanged("FloatingPl");
            }
        }

        public double TotalInvestment
        {
            get
            {
                return totalInvestment;
            }
            set
            {
                totalInvestment = value;
                RaisePropertyChanged("TotalInvestment");
            }
        }


        public override void Add(TradeActionBasic item)
        {
            DoActionInDispatcherThread(delegate
            {

                // Duplicate IDs are dropped silently, with no added event and no refresh of the
                // totals.
                if (Items.FirstOrDefault(tradeAction => tradeAction.TradeActionID == item.TradeActionID) == null)
                {
                    Items.Add(item);

                    // Totals are refreshed only when the new item is Opened with a non-negative
                    // IncomeAmount. Any other new item leaves them stale until the next Update or
                    // Remove.
                    if (item.Status == ETradeOpenStatus.Opened && item.IncomeAmount >= 0)
                    {
                        FloatingAmount = calculateOpenPL();
                        FloatingPl = calculateFloatingPL();
                        TotalInvestment = calculateTotalInvestment();
                    }
                    RaiseOnItemAdded(item);
                }
            }, false);
        }

        public override void Add(IEnumerable<TradeActionBasic> items)
        {
            // Bulk adds always throw, so callers must add trade actions one at a time.
            throw new System.InvalidOperationException("TradeActionRepository does not support the method.");
        }

        public override void Update(Predicate<TradeActionBasic> filterAction, Action<TradeActionBasic> updateAction)
        {
            // Only the first matching item that is not Closed or Sold is updated.
            // Finished trades are never changed here. This runs on the caller's thread, not
            // through the dispatcher.
            var tradeAction = Items.FirstOrDefault(x => filterAction.Invoke(x) && x.Status != ETradeOpenStatus.Closed && x.Status != ETradeOpenStatus.Sold);
            if (tradeAction != null)
            {
                UpdateItem(tradeAction, updateAction);
            }

            // Totals are recomputed even when no item matched the filter.
            FloatingAmount = calculateOpenPL();
            FloatingPl = calculateFloatingPL();
            TotalInvestment = calculateTotalInvestment();
        }

        /// <summary>
        /// Sums over Opened trades, with a formula that depends on the operator setting, read on
        /// each iteration. For the two operator IDs checked it adds IncomeAmount alone, negatives
        /// included. For any other operator it adds Amount plus IncomeAmount, and only when
        /// IncomeAmount is at least zero. With Amount 100 and IncomeAmount 20 that gives 20 or 120;
        /// with IncomeAmount -5 it gives -5 or nothing.
        /// </summary>
        private double calculateOpenPL()
        {
            double value = 0;
            foreach (TradeActionBasic tradeAction in Items)
            {
                if (ApplicationContext.Current.Settings.OperatorId == OperatorIdentifier.GalvoFen || ApplicationContext.Current.Settings.OperatorId == OperatorIdentifier.GalvoFenDemo)
                {
                    if (tradeAction.Status == ETradeOpenStatus.Opened)
                    {
                        value += tradeAction.IncomeAmount;
                    }
                }
                else
                {
                    if (tradeAction.Status == ETradeOpenStatus.Opened && tradeAction.IncomeAmount >= 0)
                    {
                        value += tradeAction.Amount + tradeAction.IncomeAmount;

                    }
                }
            }

            return value;
        }

        private double calculateFloatingPL()
        {
            double value = 0;
            foreach (TradeActionBasic tradeAction in Items)
            {
                if (tradeAction.Status == ETradeOpenStatus.Opened)
                {
                    // FloatingPl is a string parsed with the current culture; a null or
                    // non-numeric value throws and aborts the whole recomputation.
                    value += Double.Parse(tradeAction.FloatingPl);
                }
            }

            return value;
        }

        /// <summary>
        /// Total investment is the sum of Amount over Opened trades, regardless of IncomeAmount.
        /// </summary>
        private double calculateTotalInvestment()
        {
            double value = 0;
            foreach (TradeActionBasic tradeAction in Items)
            {
                if (tradeAction.Status == ETradeOpenStatus.Opened)
                {
                    value += tradeAction.Amount;
                }
            }

            return value;
        }

        public override void Remove(Predicate<TradeActionBasic> predicate)
        {
            DoActionInDispatcherThread(delegate
            {
                // Matches are copied to a list first so Items can be changed during the loop; each
                // removal raises its own removed event.
                List<TradeActionBasic> newlist = Items.Where(x => predicate(x)).ToList();
                foreach (var tradeBox in newlist)
                {
                    Items.Remove(tradeBox);
                    RaiseOnItemRemoved(tradeBox);
                }
                FloatingAmount = calculateOpenPL();
                FloatingPl = calculateFloatingPL();
                TotalInvestment = calculateTotalInvestment();          
            }, false);
        }

        protected virtual void RaiseOnTradeActionFinished(TradeActionBasic tradeAction)
        {
            if (OnTradeActionFinished != null)
                OnTradeActionFinished(this, tradeAction);
        }

        private void UpdateItem(TradeActionBasic item, Action<TradeActionBasic> updateAction)
        {
            // Status is captured before updateAction runs so that the transition below can be
            // detected.
            var oldStatus = item.Status;

            updateAction(item);
            // Subscribers see the updated event before any finished event.
            RaiseOnItemUpdated(item);

            // The finished event fires only on a move from Opened to Closed or Sold, so
            // it fires at most once per such transition.
            if (oldStatus == ETradeOpenStatus.Opened && (item.Status == ETradeOpenStatus.Closed || item.Status == ETradeOpenStatus.Sold))
            {
                RaiseOnTradeActionFinished(item);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
