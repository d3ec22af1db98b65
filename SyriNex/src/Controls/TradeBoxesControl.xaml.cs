/*
 * Hosts the trade-box lists of the option picker: six list views, one per option type, each bound
 * to its own filtered and grouped view from the trade box repository. The constructor sets up
 * localization, mode-dependent panels and repository event handlers, then calls SetVisibleTabs
 * before BindData. Repository availability events re-evaluate single items in the matching view,
 * and culture changes refresh all six views. Category combo and favourite button changes set
 * per-item Visibility across every list. Mouse handlers turn a click on an item into an option
 * launch, or a drag past the system threshold into a drag-and-drop of a trade box or group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using SyriNex.BusinessLogic.DataFlow.Repository;
using Model;
using Trackerbird.Tracker;
using System.Windows.Media;

namespace SyriNex.Controls
{
    /// <summary>
    /// Interaktionslogik für TradeBoxesControl.xaml
    /// </summary>
    public partial class TradeBoxesControl : UserControl
    {
        /// <summary>
        /// Position of the last left-button press, taken relative to the root element;
        /// List_MouseMove measures drag distance from it using the same reference.
        /// </summary>
        private Point startPoint;
        private readonly TradeBoxRepository tradeBoxRepository;
        /// <summary>
        /// True only while DragDrop.DoDragDrop is running, so that mouse moves during the drag
        /// cannot start a second one.
        /// </summary>
        private bool isDragging;
        private bool childFound;
        /// <summary>
        /// Category last read from the combo box; the favourite and selection handlers refresh it
        /// before applying visibility.
        /// </summary>
        private ETradeBoxCategory currentCategory; 

        public TradeBoxesControl()
        {
            InitializeComponent();

            // Selects the resource dictionary named after the translation setting, e.g. a value
            // "De" gives "DeStringResources".
            string currentTranslation = ApplicationContext.Current.Settings.Translations;

            // A failure to set the dictionary is only logged, so the control still loads with
            // whatever default resources apply.
            try
            {
                WPFLocalizeExtension.Providers.ResxLocalizationProvider.SetDefaultDictionary(this, string.Format("{0}StringResources", currentTranslation));
            }
            catch (Exception)
            {
                Log.DefaultLogger.LogError(string.Format("Missing resources for translations: {0}", currentTranslation));
            }
            // Culture changes reach Instance_PropertyChanged, which refreshes the views so that
            // localized content is rebuilt.
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged += Instance_PropertyChanged;

            // Without multi-option mode the simple panel replaces the tabbed panel, so the tab
            // width logic below has no visible effect.
            if (!ApplicationContext.Current.Settings.MultiOptionModeEnabled)
            {
                SimpleModeBox.Visibility = Visibility.Visible;
                MultiOptionModeBox.Visibility = Visibility.Collapsed;
            }

            if (ApplicationContext.Current.Settings.IsNhlModeEnabled)
            {
                LblHL.Visibility = Visibility.Collapsed;
                LblLadder.Visibility = Visibility.Visible;
            }
            
            // The cast to the concrete repository type throws InvalidCastException if the service
            // returns another implementation.
            tradeBoxRepository = (TradeBoxRepository)AppController.Services.Data.GetTradeBoxRepository();
            // Becoming available or unavailable changes whether IsAvailableNotClosed passes, so
            // the item is re-filtered in its type's view.
            tradeBoxRepository.OnBecameAvailable += (sender, box) => RefreshItem(box);
            tradeBoxRepository.OnBecameUnavailable += (sender, box) => RefreshItem(box);
            tradeBoxRepository.OnItemRemoved += RepositoryOnItemRemoved;

            // Tabs are laid out two per row, so their widths are recomputed whenever the panel's
            // width changes.
            MultiOptionModeBox.SizeChanged += (s, a) =>
            {
                SetVisibleTabsWidth(a.NewSize.Width);
            };

            // Tab visibility must be set before any width pass, since SetVisibleTabsWidth only
            // counts visible tabs.
            SetVisibleTabs();

            BindData();
        }

        private void RepositoryOnItemRemoved(object source, TradeBoxBasic itemToRemove)
        {
            // Only the high/low list is searched, and removal happens only when its ItemsSource is
            // a List<TradeBoxBasic>.
            if (itemToRemove == null) return;

            foreach (TradeBoxBasic item in hlListView.Items)
            {
                if (item.TradeBoxID == itemToRemove.TradeBoxID)
                {
                    var collection = hlListView.ItemsSource as List<TradeBoxBasic>;

                    if (collection != null)
                        collection.Remove(itemToRemove);                    
                }
            }
            
            // Once the repository holds no trade boxes, the streaming flag is switched off and the
            // application enters maintenance mode.
            if(tradeBoxRepository.Items.Count == 0)
            {
                ApplicationContext.Current.Settings.LightstreamerIsOn = false;
                AppController.StartMaintenanceMode(null, null);
            }
            
        }

        void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "Culture" property triggers a refresh; other localization property changes
            // are ignored.
            if (e.PropertyName.Equals("Culture"))
            {
                // Queued at Background priority so the refresh runs after the culture change has
                // been processed.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(Refresh));
            }
        }

        private void SetVisibleTabs()
        {
            // The high/low tab is checked first, even when the settings hide it.
            rbHL.IsChecked = true;

            // Each tab is shown only when its key occurs in the settings' tab list; keys missing
            // from the list leave that tab collapsed.
            var currentTabs = ApplicationContext.Current.Settings.OptionTabsList;

            rbHL.Visibility = currentTabs.Contains("HL") ? Visibility.Visible : Visibility.Collapsed; 
            rbSpread.Visibility = currentTabs.Contains("SPREAD") ? Visibility.Visible : Visibility.Collapsed;            
            rbODHL.Visibility = currentTabs.Contains("OD") ? Visibility.Visible : Visibility.Collapsed;
            rbRHL.Visibility = currentTabs.Contains("RANGE") ? Visibility.Visible : Visibility.Collapsed;
            rbOT.Visibility = currentTabs.Contains("OT") ? Visibility.Visible : Visibility.Collapsed;
            rbSpreadOnDemand.Visibility = currentTabs.Contains("SpreadOD") ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetVisibleTabsWidth(double containerWidth)
        {
           // Collects the visible tabs in panel order; their index decides where each one falls in
           // the two-column layout.
           var visibleTabs = MultiOptionModeBox.Children.OfType<RadioButton>().Where(tab => tab.Visibility == Visibility.Visible).ToList();
           foreach (var tab in visibleTabs)
           {
               var cnt = visibleTabs.IndexOf(tab);

               // The last tab gets the full width only when its index is even, meaning it sits
               // alone on its row. With five tabs the last index is 4, so it spans the row; with
               // four, index 3 is odd and it stays at half width.
               if (cnt == visibleTabs.Count - 1)
                   if (cnt % 2 == 0)
                       tab.Width = containerWidth;
                   else
                       tab.Width = containerWidth/2;
               else
                   tab.Width = containerWidth/2;
           }
        }

        /// <summary>
        /// Each list gets its own grouped view and filter, so filtering one tab never changes
        /// another.
        /// </summary>
        private void BindData()
        {
            // trade boxes grouped by instance id
            var grouped = tradeBoxRepository.GetTradeBoxesGroupedView();
            //Filter trade boxes to display only hy/low 
            grouped.Filter = HLFilter;
            //Set Data
            hlListView.ItemsSource = grouped;

            // trade boxes grouped by instance id
            var rhlGrouped = tradeBoxRepository.GetTradeBoxesGroupedView();
            //Filter trade boxes to display only range hy/low 
            rhlGrouped.Filter = RhlFilter;
            //Set Data
            rhlListView.ItemsSource = rhlGrouped;            

            // trade boxes grouped by instance id
            var ondGrouped = tradeBoxRepository.GetTradeBoxesGroupedView(false);
            //Filter trade boxes to display only on demand hy/low 
            ondGrouped.Filter = OndFilter;
            //Set sorting: fixed duration
            ondGrouped.SortDescriptions.Add(new SortDescription("FixedDuration", ListSortDirection.Ascending));
            //Set Data
            ondListView.ItemsSource = ondGrouped;

            // trade boxes grouped by instance id
            var otGrouped = tradeBoxRepository.GetTradeBoxesGroupedView();
            //Filter trade boxes to display only OneTouch
            otGrouped.Filter = OTFilter;
            //Set Data
            otListView.ItemsSource = otGrouped;

            // trade boxes grouped by instance id
            var spreadGrouped = tradeBoxRepository.GetTradeBoxesGroupedView();
            //Filter trade boxes to display only spread 
            spreadGrouped.Filter = SpreadFilter;
            //Set Data
            spreadListView.ItemsSource = spreadGrouped;

            // trade boxes grouped by instance id
            var spreadOnDemandGrouped = tradeBoxRepository.GetTradeBoxesGroupedView(false);
            //Filter trade boxes to display only spread on demand 
            spreadOnDemandGrouped.Filter = SpreadOnDemandFilter;
            //Set sorting: fixed duration
            spreadOnDemandGrouped.SortDescriptions.Add(new SortDescription("FixedDuration", ListSortDirection.Ascending));
            //Set Data
            spreadOnDemandListView.ItemsSource = spreadOnDemandGrouped;

            // Each category name in the settings is parsed into ETradeBoxCategory; Enum.Parse
            // throws ArgumentException for a name the enum lacks.
            var mpOptionCategoriesShouldBeDisplayed = ApplicationContext.Current.Settings.MpOptionCategoriesList.Select(x => new ComboBoxItem {DataContext = Enum.Parse(typeof(ETradeBoxCategory), x)}).ToList();

            // Combo items whose category is not in the configured list are collapsed rather than
            // removed, so the item order stays fixed. Each item must be a ComboBoxItem whose
            // DataContext is an ETradeBoxCategory, or the casts throw.
            foreach (var hiddenItem in cboTypes.Items.Cast<object>().Where(item => !mpOptionCategoriesShouldBeDisplayed.Exists(x => (ETradeBoxCategory)x.DataContext == (ETradeBoxCategory)((ComboBoxItem)item).DataContext)))
                ((ComboBoxItem)hiddenItem).Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Filters Hl Options
        /// </summary>
        /// <param name="tb">TradeBoxBasic object</param>
        /// <returns>True to display, false to not show it in the list</returns>
        private bool HLFilter(object tb)
        {
            // The cast throws for anything but a TradeBoxBasic, so the view must contain only
            // trade boxes.
            TradeBoxBasic tradeBox = (TradeBoxBasic)tb;

            // Both the classic and the new high/low types share this tab; closed or unavailable
            // boxes are hidden.
            return (tradeBox.TradeBoxType == ETradeBoxType.HighLow || tradeBox.TradeBoxType == ETradeBoxType.NewHighLow) && tradeBox.IsAvailableNotClosed();
        }

        /// <summary>
        /// Filters Range Hl Options
        /// </summary>
        /// <param name="tb">TradeBoxBasic object</param>
        /// <returns>True to display, false to not show it in the list</returns>
        private bool RhlFilter(object tb)
        {
            TradeBoxBasic tradeBox = (TradeBoxBasic)tb;

            // Shows range high/low boxes that are available and not closed.
            return tradeBox.TradeBoxType == ETradeBoxType.RangeHighLow && tradeBox.IsAvailableNotClosed();
        }

        /// <summary>
        /// Filters On Demand Options
        /// </summary>
        /// <param name="tb">TradeBoxBasic object</param>
        /// <returns>True to display, false to not show it in the list</returns>
        private bool OndFilter(object tb)
        {
            TradeBoxBasic tradeBox = (TradeBoxBasic)tb;

            // Shows on-demand boxes that are available and not closed; their view is sorted by
            // FixedDuration in BindData.
            return tradeBox.TradeBoxType == ETradeBoxType.OnDemand && tradeBox.IsAvailableNotClosed();
        }

        /// <summary>
        /// Filters OT Options
        /// </summary>
        /// <param name="tb">TradeBoxBasic object</param>
        /// <returns>True to display, false to not show it in the list</returns>
        private bool OTFilter(object tb)
        {
            TradeBoxBasic tradeBox = (TradeBoxBasic)tb;

            // Shows one-touch boxes that are available and not closed.
            return tradeBox.TradeBoxType == ETradeBoxType.OneTouch && tradeBox.IsAvailableNotClosed();
        }


        /// <summary>
        /// Filters Spread Options
        /// </summary>
        /// <param name="tb">TradeBoxBasic object</param>
        /// <returns>True to display, false to not show it in the list</returns>
        private bool SpreadFilter(object tb)
        {
            TradeBoxBasic tradeBox = (TradeBoxBasic)tb;

            // Shows spread boxes that are available and not closed.
            return tradeBox.TradeBoxType == ETradeBoxType.Spread && tradeBox.IsAvailableNotClosed();
        }

        private bool SpreadOnDemandFilter(object tb)
        {
            TradeBoxBasic tradeBox = (TradeBoxBasic)tb;

            // Shows spread on-demand boxes that are available and not closed; their view is also
            // sorted by FixedDuration.
            return tradeBox.TradeBoxType == ETradeBoxType.SpreadOOD && tradeBox.IsAvailableNotClosed();
        }
        
        /// <summary>
        /// Requests to the controller a launch from the data context of the item double clicked in the list 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Mouse double click event args</param>
        private void tradeBoxesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The generic double-click is tracked before any check, so it is recorded even when
            // nothing gets launched.
            AppController.Services.TBTracker.TrackTradeBoxDoubleClick("Option instance");

            // The trade box comes from the clicked element's DataContext; group headers and other
            // elements give null and end the handler.
            TradeBoxBasic tradeBoxBasic = ((FrameworkElement) e.OriginalSource).DataContext as TradeBoxBasic;

            // Check if the click was on the animation pane
            if (tradeBoxBasic == null) return;
            // A launch also needs the click to lie inside a ListViewItem; the asset click is
            // tracked only then.
            var listViewItem = FindAnchestor<ListViewItem>((DependencyObject) e.OriginalSource);

            if (listViewItem == null)
            {
                // click is outside a list item. Exit without launching anything
            }
            else if (tradeBoxBasic != null)
            {
                AppController.Services.Tracker.TrackTradeBoxDoubleClick(tradeBoxBasic.AssetName);
                AppController.LoadOptionIntance(tradeBoxBasic.OptionInstanceID);
            }
        }

        /// <summary>
        /// Remembers the position where the left mouse button was pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Mouse button event args</param>
        private void List_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every press is tracked, whether or not a drag follows.
            AppController.Services.TBTracker.TrackTradeBoxClick("Asset");

            // GetPosition(null) measures from the root element, the same reference List_MouseMove
            // uses.
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Check if a valid TradeBoxDataItem was dragged and sets up the drag operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Mouse event args</param>
        private void List_MouseMove(object sender, MouseEventArgs e)
        {
            // Move only when mouse button left is pressed and still not dragging
            if (e.LeftButton != MouseButtonState.Pressed || isDragging) return;

            // A drag begins only once the pointer has moved past the system's minimum drag
            // distance on either axis.
            Point mousePos = e.GetPosition(null);
            Vector diff = startPoint - mousePos;
            
            // test for the minimum displacement of the mouse before drag operation begins
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // Get the dragged ListViewItem
                FrameworkElement container = (FrameworkElement) FindAnchestor<ToggleButton>((DependencyObject) e.OriginalSource) ??
                                             FindAnchestor<ListViewItem>((DependencyObject) e.OriginalSource);

                if (container != null)
                {
                    // Find the data behind the ListViewItem
                    Object data = null;
                    // A CollectionViewGroup DataContext means the whole group is being dragged.
                    CollectionViewGroup group = container.DataContext as CollectionViewGroup;
                    if (group != null)
                    {
                        // An empty group leaves data null, so no drag starts.
                        if (group.Items.Count > 0)
                        {
                            // don't trigger a drag if none of the group's items is a trade box that is not closed

                            bool dragAllowed = true;
                         
                            // Scans for the first trade box that is not closed. If one exists,
                            // that box becomes the drag payload; if all are closed, the handler
                            // returns without dragging.
                            foreach (var item in group.Items)
                            {
                                data = item;
                                if (data is TradeBoxBasic && ((TradeBoxBasic) data).OptionStatus != EOptionStatus.Closed)
                                {
                                    dragAllowed = false;
                                    break;
                                }
                            }

                            if (dragAllowed)
                                return;

                            // Group drags use the "ListViewNodeDataFormat" format and single items
                            // use "TradeBoxData", so drop targets can tell them apart.
                            data = new DataObject("ListViewNodeDataFormat", data); 
                        }
                    }
                    else
                    {
                        data = container.DataContext as TradeBoxBasic;
                        // A closed trade box cannot be dragged.
                        if (data != null && ((TradeBoxBasic)data).OptionStatus == EOptionStatus.Closed) return;
                        data = new DataObject("TradeBoxData", data);
                    }
                    
                    // Initialize the drag & drop operation                
                    if (data != null)
                    {
                        AppController.Services.TBTracker.TrackTradeBoxDragnDrop("Option instance");

                        // DoDragDrop blocks until the drop ends, so isDragging stays true for
                        // exactly the length of the drag.
                        isDragging = true;
                        DragDrop.DoDragDrop(container, data, DragDropEffects.Move);
                        isDragging = false;
                    }                    
                }
            }
        }

        /// <summary>
        /// Rises or fall tradebox favourite flag (Event handled)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Routed Event Args</param>
        private void BtnFavorite_OnClick(object sender, RoutedEventArgs e)
        {
            AppController.Services.TBTracker.TrackTradeBoxClick("Favourite");

            // Marked handled so the click does not also reach the enclosing item or header.
            e.Handled = true;
            TradeBoxBasic item = ((FrameworkElement) sender).DataContext as TradeBoxBasic;
            if (item == null) return;

            // Favourites are stored by asset name, so the toggle affects every trade box of that
            // asset.
            if (item.IsFavorite)
            {
                tradeBoxRepository.RemoveFavoriteAsset(item.AssetName);
            }
            else
            {
                tradeBoxRepository.AddFavoriteAsset(item.AssetName);
            }

            // Visibility is reapplied because the Favorite category depends on IsFavorite, which
            // has just changed.
            currentCategory = (ETradeBoxCategory) ((ComboBoxItem) cboTypes.SelectedItem).DataContext;

            if(hlListView != null)
                UpdateListViewItemsVisibility(hlListView.Items, currentCategory);

            if (spreadListView != null)
                UpdateListViewItemsVisibility(spreadListView.Items, currentCategory);

            if(spreadOnDemandListView != null)
                UpdateListViewItemsVisibility(spreadOnDemandListView.Items, currentCategory);

            if (ondListView != null)
                UpdateListViewItemsVisibility(ondListView.Items, currentCategory);

            if (rhlListView != null)
                UpdateListViewItemsVisibility(rhlListView.Items, currentCategory);

            if (otListView != null)
                UpdateListViewItemsVisibility(otListView.Items, currentCategory);
            
            // The repository's favourite list is copied into the user settings so that the change
            // is kept.
            AppController.Services.UserSettings.Graph.FavoriteAssets = tradeBoxRepository.FavouriteAssets.ToList();

            AppController.Services.TBTracker.TrackTradeBoxClick("Favorite"); 
        }

        /// <summary>
        /// Gets the current category after changing the options and checks each TbItem to see if they are visible or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CboTypes_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null checks below cover the event firing before the named list views exist,
            // which can happen while the XAML is still loading.
            AppController.Services.TBTracker.TrackTradeBoxDropDown("Assets filter");
            
            currentCategory = (ETradeBoxCategory)((ComboBoxItem)cboTypes.SelectedItem).DataContext;

            if (hlListView != null)
                UpdateListViewItemsVisibility(hlListView.Items, currentCategory);

            if (spreadListView != null)
                UpdateListViewItemsVisibility(spreadListView.Items, currentCategory);

            if (ondListView != null)
                UpdateListViewItemsVisibility(ondListView.Items, currentCategory);

            if (rhlListView != null)
                UpdateListViewItemsVisibility(rhlListView.Items, currentCategory);

            if (otListView != null)
                UpdateListViewItemsVisibility(otListView.Items, currentCategory);

            if (spreadOnDemandListView != null)
                UpdateListViewItemsVisibility(spreadOnDemandListView.Items, currentCategory);
        }

        /// <summary>
        /// Only items that pass the view's current filter are enumerated, so boxes filtered out
        /// keep their old Visibility until a later call. The parameter hides the field of the same
        /// name.
        /// </summary>
        private void UpdateListViewItemsVisibility(ItemCollection collection, ETradeBoxCategory currentCategory)
        {
            foreach (TradeBoxBasic tb in collection)
            {
                // An item is visible for All, for its own category, or for Favorite when flagged.
                // For example, with Favorite selected, a non-favourite box of any category is
                // collapsed.
                tb.Visibility = currentCategory == ETradeBoxCategory.All || tb.Category == currentCategory || (currentCategory == ETradeBoxCategory.Favorite && tb.IsFavorite) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Re-runs filter, sort and grouping on all six views; each ItemsSource must still be the
        /// ICollectionView set in BindData.
        /// </summary>
        private void Refresh()
        {
            //Refresh only the filters relative to the options
            ((ICollectionView)hlListView.ItemsSource).Refresh();
            ((ICollectionView)rhlListView.ItemsSource).Refresh();
            ((ICollectionView)spreadListView.ItemsSource).Refresh();
            ((ICollectionView)ondListView.ItemsSource).Refresh();
            ((ICollectionView)otListView.ItemsSource).Refresh();
            ((ICollectionView)spreadOnDemandListView.ItemsSource).Refresh();
        }

        /// <summary>
        /// Re-evaluates a single trade box in the view of its type, which is cheaper than
        /// refreshing the whole list.
        /// </summary>
        private void RefreshItem(TradeBoxBasic item)
        {
            IEditableCollectionView view = null;

            // Types not named in the switch leave view null, and nothing is done for them.
            switch (item.TradeBoxType)
            {
                case ETradeBoxType.HighLow:
                case ETradeBoxType.NewHighLow:
                    view = hlListView.Items;                                        
                    break;
                case ETradeBoxType.RangeHighLow:
                    view = rhlListView.Items;
                    break;
                case ETradeBoxType.OneTouch:
                    view = otListView.Items;
                    break;
                case ETradeBoxType.Spread:
                    view = spreadListView.Items;
                    break;
                case ETradeBoxType.OnDemand:
                    view = ondListView.Items;
                    break;
                case ETradeBoxType.SpreadOOD:
                    view = spreadOnDemandListView.Items;
                    break;
            }
            try
            {                                                     
                // Repository events may arrive off the UI thread, so the edit is queued on the
                // dispatcher. Because BeginInvoke only queues the work, the catch covers
                // scheduling and not the edit itself.
                this.Dispatcher.BeginInvoke((Action) (() =>
                {
                    if (view != null)
                    {                                                         
                        // EditItem followed by CommitEdit makes the view re-test this item against
                        // its filter, sort and grouping, so an item that became available or
                        // unavailable appears or disappears.
                        view.EditItem(item);
                        view.CommitEdit();
                    }
                }));

                
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void tbOptionType_OnClick(object sender, RoutedEventArgs e)
        {
            var tb = sender as ToggleButton;
            // The button's Tag is the tracking label, so every option-type toggle needs a non-null
            // Tag.
            AppController.Services.TBTracker.TrackTradeBoxClick(tb.Tag.ToString());

            if (tb != null)
            {
                // A click that leaves the toggle checked is marked handled, so it does not bubble
                // to the list item.
                if (tb.IsChecked == true)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree, starting with the element itself, and returns the first
        /// element of type T, or null at the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        /// <summary>
        /// Despite its name, searches descendants depth-first. Every Grid whose Tag text equals the
        /// selected item's AssetName gets that item as its DataContext and is not searched further.
        /// </summary>
        private void FindAncestorGridAndSetDataContext(DependencyObject depObj, ListView sender)
        {
            // Each recursion level has its own try, so an exception stops only that subtree and is
            // logged instead of thrown.
            try
            {
                if (depObj != null)
                {
                    for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                    {
                        var child = VisualTreeHelper.GetChild(depObj, i);

                        if ((child is Grid) && ((Grid)child).Tag != null &&
                            sender.SelectedItem != null &&
                            ((Grid)child).Tag.ToString() == ((TradeBoxBasic)sender.SelectedItem).AssetName
                            )
                        {
                            ((Grid)child).DataContext = (TradeBoxBasic)sender.SelectedItem;
                        }
                        else
                        {
                            // Grids that do not match, and all other elements, are searched
                            // recursively.
                            FindAncestorGridAndSetDataContext(child, sender);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.DefaultLogger.LogError("Error in FindAncestorGridAndSetDataContext method", e);
            }

        }

        private void hlListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each list passes itself both as the root of the search and as the source of the
            // selected item; the same applies to the handlers below.
            FindAncestorGridAndSetDataContext(hlListView, hlListView);
        }

        private void rhlListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FindAncestorGridAndSetDataContext(rhlListView, rhlListView);
        }

        private void ondListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FindAncestorGridAndSetDataContext(ondListView, ondListView);
        }

        private void otListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FindAncestorGridAndSetDataContext(otListView, otListView);
        }

        private void spreadListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FindAncestorGridAndSetDataContext(spreadListView, spreadListView);
        }

        private void spreadOnDemandListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FindAncestorGridAndSetDataContext(spreadOnDemandListView, spreadOnDemandListView);
        }
    }
}
