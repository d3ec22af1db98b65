/*
 * Backs a close-confirmation dialog. Continue closes the window with ExitApplication false and
 * finish closes it with ExitApplication true. ShowInFuture reads and writes the setting that
 * decides whether the dialog appears before closing.
 */
using System.Windows;
using System.Windows.Input;
using SyriNex.Commands;
using SyriNex.Properties;

namespace SyriNex.ViewModels
{
    public class DialogView
    {
        private bool showInFuture;
        private bool exitApplication;

        public ICommand ContinueTradingCommand { get; set; }
        public ICommand FinishTradingCommand { get; set; }

        public DialogView() {
                ContinueTradingCommand = new DelegateCommand(ContinueTrading, true);
                FinishTradingCommand = new DelegateCommand(FinishTrading, true);
        }

        public bool ShowInFuture
        {
            // This property skips the backing field and reads Settings.Default directly; a write
            // changes the setting only in memory until Settings.Default.Save runs.
            get { return Settings.Default.ShowDialogBoxBeforeClosingApplication; }
            set { Settings.Default.ShowDialogBoxBeforeClosingApplication = value; }
        }

        public bool ExitApplication {
            get { return exitApplication; }
            set { exitApplication = value; }
        }

        public void ContinueTrading(object window) {
	          ExitApplication = false;
             ((Window)window).Close();
        }

        public void FinishTrading(object window)
      {
            ExitApplication = true;
            ((Window)window).Close(); 
      }

   }
}
