/*
 * Keeps the list of trade offers and a list of favourite asset names, and builds WPF views over
 * them. Add, Update, Remove and the favourite methods queue their work through
 * DoActionInDispatcherThread, so Items and favoriteAssets change only inside those actions.
 * GetPreferredTradeBox and the view methods read Items on the caller's thread. An offer's
 * IsFavorite is set from favoriteAssets when it is added or updated, and is flipped for matching
 * offers when a favourite is added or removed. Updates compare option status before and after the
 * change to raise OnBecameAvailable or OnBecameUnavailable.
 */
namespace SyriNex.BusinessLogic.DataFlow.Repository
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Data;

	using SyriNex.BusinessLogic;
	using Model;

	public class TradeBoxRepository : ObservableRepository<TradeBoxBasic>
	{

		#region Safe Events

		/// <summary>
		/// Signature shared by the two availability events, which pass the offer whose status
		/// crossed between the available and unavailable sets in UpdateItem.
		/// </summary>
		public delegate void TradeBoxChangeHandler(object sender, TradeBoxBasic tradeBox);
		public event TradeBoxChangeHandler OnBecameAvailable;
		public event TradeBoxChangeHandler OnBecameUnavailable;

		/// <summary>
		/// Signature for the favourite events, raised after the matching offers' IsFavorite flags
		/// have already been changed.
		/// </summary>
		public delegate void FavoriteAssetChangeHandler(object sender, string assetName);
		public event FavoriteAssetChangeHandler OnFavoriteAssetAdded;
		public event FavoriteAssetChangeHandler OnFavoriteAssetRemoved;

		#endregion


		#region Members

		private readonly ObservableCollection<string> favoriteAssets;
		/// <summary>
		/// Read-only wrapper over favoriteAssets, so names added or removed through the methods
		/// below show through it without callers being able to edit the list.
		/// </summary>
		public ReadOnlyObservableCollection<string> FavouriteAssets { get; private set; }

		private object LockObject;

		#endregion


		#region Constructor

		public TradeBoxRepository(IEnumerable<string> defaultFavoriteAssets)
		{
			this.favoriteAssets = new ObservableCollection<string>();

			this.LockObject = new object();

			this.DoActionInDispatcherThread(() =>
			{
				// The wrapper is built over the same collection that the default names are then
				// added to, so those names appear in FavouriteAssets.
				this.FavouriteAssets = new ReadOnlyObservableCollection<string>(this.favoriteAssets);

				foreach (var asset in defaultFavoriteAssets)
				{
					this.favoriteAssets.Add(asset);
				}
			}, true);
		}

		#endregion


		#region Public Methods

		public override void Add(TradeBoxBasic item)
		{
			// The first offer into an empty list turns LightstreamerIsOn on and starts normal mode.
			// That happens only when the setting is off. It happens before the offer is queued to
			// the dispatcher, so two quick adds can both see an empty list.
			if (this.Items.Count == 0)
			{
				if (!ApplicationContext.Current.Settings.LightstreamerIsOn)
				{
					ApplicationContext.Current.Settings.LightstreamerIsOn = true;
					AppController.StartNormalMode();
				}
			}

			this.DoActionInDispatcherThread(() =>
			{
				// An offer whose TradeBoxID is already listed is dropped.
				if (this.Items.FirstOrDefault(tb => tb.TradeBoxID == item.TradeBoxID) != null)
					return;

				this.Items.Add(item);

				// Runs before RaiseOnItemAdded, so handlers already see the offer's IsFavorite
				// flag.
				this.CheckIsFavourite(item);

				this.RaiseOnItemAdded(item);
			}, false);
		}

		public override void Update(Predicate<TradeBoxBasic> filterAction, Action<TradeBoxBasic> updateAction)
		{
			this.DoActionInDispatcherThread(() =>
			{
				// Only the first offer matching filterAction is updated. If none match, nothing
				// happens and no event is raised.
				var item = this.Items.FirstOrDefault(x => filterAction(x));

				if (item != null) this.UpdateItem(item, updateAction);
			}, false);
		}

		public override void Remove(Predicate<TradeBoxBasic> predicate)
		{
			this.DoActionInDispatcherThread(() =>
			{
				// SingleOrDefault throws if more than one offer matches; none matching removes nothing.
				var item = this.Items.SingleOrDefault(x => predicate(x));
				if (item == null) return;
				this.Items.Remove(item);
				this.RaiseOnItemRemoved(item);
			}, false);
		}

		public void AddFavoriteAsset(string assetName)
		{
			this.DoActionInDispatcherThread(() =>
			{
				// The list takes duplicates; adding a name twice stores it twice.
				this.favoriteAssets.Add(assetName);

				// Only offers whose AssetName equals assetName exactly, case included, are flagged
				// here. Offers added or updated later get their flag from CheckIsFavourite, which
				// ignores case.
				foreach (var item in this.Items.Where(x => x.AssetName.Equals(assetName)))
				{
					item.IsFavorite = true;
				}

				if (this.OnFavoriteAssetAdded != null)
				{
					this.OnFavoriteAssetAdded(this, assetName);
				}
			}, false);
		}

		public void RemoveFavoriteAsset(string assetName)
		{
			this.DoActionInDispatcherThread(() =>
				{
					// ObservableCollection.Remove drops only the first matching entry and returns
					// false when there is none; the flags below are cleared either way.
					this.favoriteAssets.Remove(assetName);

					foreach (var item in Items.Where(x => x.AssetName.Equals(assetName)))
					{
						item.IsFavorite = false;
					}

					if (this.OnFavoriteAssetRemoved != null)
					{
						this.OnFavoriteAssetRemoved(this, assetName);
					}
				}, false);
		}


		/// <summary>
		/// Picks an offer in four passes, each tried only if the one before finds nothing. First,
		/// the Opened offer for this asset and type that expires soonest, among those not yet
		/// expired and not in excludeOptionInstances. Second, the same without the exclusion.
		/// Third, any available offer for the asset, by IsAvailable, that is not excluded, in list
		/// order. Last, another asset's offer, so the result can name an asset other than
		/// assetName.
		/// </summary>
		public TradeBoxBasic GetPreferredTradeBox(ETradeBoxType tradeBoxType, string assetName, IEnumerable<int> excludeOptionInstances)
		{
			var now = AppController.GetCurrentTimeWithOffset();

			// Materialized once, so the first two passes filter the same snapshot of open offers
			// and the same clock value now.
			var availableItems = this.Items.Where(x => x.OptionStatus == EOptionStatus.Opened && x.TradeBoxType == tradeBoxType && x.AssetName.Equals(assetName)).ToList();

			var result = availableItems
				.Where(x => x.ExpirationTime > now)
				.Where(x => !excludeOptionInstances.Contains(x.OptionInstanceID))
				.OrderBy(x => x.ExpirationTime)
				.FirstOrDefault();

			if (result != null) return result;


			// Same as the first pass, but excluded instances are allowed, so the soonest-expiring
			// open offer wins even if the caller asked to skip it.
			result = availableItems
				.Where(x => x.ExpirationTime > now)
				.OrderBy(x => x.ExpirationTime)
				.FirstOrDefault();

			if (result != null) return result;


			// Unlike the first two passes, this one relies on IsAvailable instead of the Opened
			// status and takes list order, not expiry order.
			var tempAvailableItems = this.Items.Where(x => x.TradeBoxType == tradeBoxType && x.AssetName.Equals(assetName) && x.IsAvailable()).ToList();

			result = tempAvailableItems
				.FirstOrDefault(x => !excludeOptionInstances.Contains(x.OptionInstanceID));

			if (result != null) return result;


            // Candidates for the last pass are sorted by AssetName, so the fallback asset is the
            // alphabetically first one that has an offer of this type passing
            // IsAvailableNotClosed.
            var sortedAvailableItems = this.Items.Where(box => box.TradeBoxType == tradeBoxType && box.IsAvailableNotClosed()).OrderBy(box => box.AssetName);

            // Among that first asset's non-excluded offers, the one with the shortest Duration is
            // returned. With HighLow offers for "AUD" and "EUR", only "AUD" offers are considered.
            // If all of them are excluded, the result is null even though "EUR" has offers.
            return sortedAvailableItems.Where(box => box.AssetName == sortedAvailableItems.FirstOrDefault().AssetName && !excludeOptionInstances.Contains(box.OptionInstanceID)).OrderBy(box => box.Duration).FirstOrDefault();
		}

		public ICollectionView GetTradeBoxesGroupedView(bool sortByExpirationTime = true)
		{
			var collection = new CollectionViewSource { Source = this.Items };
			var view = collection.View;

			// Grouping by AssetName works best with the matching primary sort, which keeps each
			// asset's offers together in name order.
			view.GroupDescriptions.Add(new PropertyGroupDescription("AssetName"));

			view.SortDescriptions.Add(new SortDescription("AssetName", ListSortDirection.Ascending));

			if (sortByExpirationTime)
			{
				// A secondary key, so within one asset the offers run from soonest to latest
				// expiry.
				view.SortDescriptions.Add(new SortDescription("ExpirationTime", ListSortDirection.Ascending));
			}

			return view;
		}

		public ICollectionView GetAssetNamesGroupedView()
		{
			// The source is a LINQ query over Items, not the collection itself, so the view takes
			// names from offers that pass IsAvailable at the time it enumerates. Each name appears
			// once, after ordering by AssetName.
			var collection = new CollectionViewSource { Source = (from x in this.Items.OrderBy(x => x.AssetName) where x.IsAvailable() select x.AssetName).Distinct() };
			return collection.View;
		}

		public ICollectionView GetAssetNamesGroupedView(ETradeBoxType type)
		{
			// The same as the overload above, but only offers of the given type contribute names.
			var collection = new CollectionViewSource { Source = (from x in this.Items.OrderBy(x => x.AssetName) where x.TradeBoxType == type && x.IsAvailable() select x.AssetName).Distinct() };
			return collection.View;
		}

		public ICollectionView GetTradeBoxDurationsView(ETradeBoxType type, string assetName)
		{
			var collection = new CollectionViewSource{Source = this.Items};
			var view = collection.View;
			// The filter keeps only offers of one type and one asset, matched exactly by Equals,
			// that pass IsAvailableNotClosed.
			view.Filter = delegate(object x) { 
				var tb = (TradeBoxBasic)x;
				return tb.TradeBoxType == type && tb.AssetName.Equals(assetName) && tb.IsAvailableNotClosed(); 
			};

			// On-demand offers sort by FixedDuration. All other types sort by
			// ExpirationTime.
			view.SortDescriptions
				.Add(type == ETradeBoxType.OnDemand
					? new SortDescription("FixedDuration", ListSortDirection.Ascending)
					: new SortDescription("ExpirationTime", ListSortDirection.Ascending));
			

			return view;
		}

		public ICollectionView GetTypesGroupedView()
		{
            List<ETradeBoxType> list = new List<ETradeBoxType>();

			// Each tab code found in OptionTabsList adds one type, in this fixed order. A null
			// setting gives an empty list, and so an empty view.
			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("HL"))
				list.Add(ETradeBoxType.HighLow);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("SPREAD"))
				list.Add(ETradeBoxType.Spread);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("OD"))
				list.Add(ETradeBoxType.OnDemand);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("RANGE"))
				list.Add(ETradeBoxType.RangeHighLow);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("OT"))
				list.Add(ETradeBoxType.OneTouch);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("SpreadOD"))
				list.Add(ETradeBoxType.SpreadOOD);

			var collection = new CollectionViewSource { Source = list };
			return collection.View;
		}
		public ICollectionView GetTypesGroupedView(string assetName)
		{
			// Builds the same list as the parameterless overload, in the same order, from the same
			// setting.
			List<ETradeBoxType> list = new List<ETradeBoxType>();

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("HL"))
                list.Add(ETradeBoxType.HighLow);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("SPREAD"))
				list.Add(ETradeBoxType.Spread);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("OD"))
				list.Add(ETradeBoxType.OnDemand);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("RANGE"))
				list.Add(ETradeBoxType.RangeHighLow);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("OT"))
				list.Add(ETradeBoxType.OneTouch);

			if (ApplicationContext.Current.Settings.OptionTabsList != null && ApplicationContext.Current.Settings.OptionTabsList.Contains("SpreadOD"))
				list.Add(ETradeBoxType.SpreadOOD);

			var collection = new CollectionViewSource { Source = list };
			return collection.View;
		}

		#endregion


		#region Protected Methods

		/// <summary>
		/// Virtual, so a subclass can change or extend how availability changes are announced. The
		/// event is raised only when a handler is attached.
		/// </summary>
		protected virtual void NotifyBecameAvailable(TradeBoxBasic item)
		{
			if (this.OnBecameAvailable != null)
				this.OnBecameAvailable(this, item);
		}
		protected virtual void NotifyBecameUnavailable(TradeBoxBasic item)
		{
			if (this.OnBecameUnavailable != null)
				this.OnBecameUnavailable(this, item);
		}

		#endregion


		#region Private Methods

		private void UpdateItem(TradeBoxBasic item, Action<TradeBoxBasic> updateAction)
		{
			// The status is captured before updateAction runs, because the availability notices
			// below depend on the change from this old value.
			var oldOptionStatus = item.OptionStatus;

			updateAction(item);

			CheckIsFavourite(item);

			// The general update event fires before any availability notice, so its handlers see
			// the new state first.
			this.RaiseOnItemUpdated(item);

			// The two checks use different status sets, so the two notices are not mirror images.
			// Moving from Opened or Displayed to any status outside the two unavailable ones
			// (Stopped, Closed) raises no notice. Moving from one of those two only counts as becoming
			// available when the new status is Opened or Displayed. Closed to Suspended, for
			// example, raises nothing.
			bool wasAvailable = oldOptionStatus == EOptionStatus.Opened || oldOptionStatus == EOptionStatus.Displayed;
			bool nowAvailable = item.OptionStatus != EOptionStatus.Stopped && item.OptionStatus != EOptionStatus.Closed;
			
			if (wasAvailable && !nowAvailable)
			{
				this.NotifyBecameUnavailable(item);
			}
			else
			{
				bool wasNotAvailable = oldOptionStatus == EOptionStatus.Stopped || oldOptionStatus == EOptionStatus.Closed;
				bool nowIsAvailable = item.OptionStatus == EOptionStatus.Opened || item.OptionStatus == EOptionStatus.Displayed;

				if (wasNotAvailable && nowIsAvailable)
				{
					this.NotifyBecameAvailable(item);
				}
			}
		}

		private void CheckIsFavourite(TradeBoxBasic item)
		{
			// Matching ignores case, so a favourite "eurusd" marks an offer whose AssetName is
			// "EURUSD". An offer whose asset is no longer listed is reset to false.
			item.IsFavorite = this.favoriteAssets.Any(x => x.Equals(item.AssetName, StringComparison.InvariantCultureIgnoreCase));
		}

		#endregion

	}
}
