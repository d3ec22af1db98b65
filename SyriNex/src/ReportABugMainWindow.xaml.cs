/*
 * A bug-report dialog that collects a description, a category and up to five attachments, then
 * passes them to a progress window. The constructor makes the resolved main window the owner,
 * loads the translation dictionary and wires a placeholder on the description box and a hover line
 * on the attach control. The attach handler adds each accepted file to a shared path list and
 * shows its name with a delete button. The delete buttons remove entries from that same list, and
 * Send reads it.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CA.Framework;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

namespace SyriNex
{
    /// <summary>
    ///     Interaction logic for ReportABugMainWindow.xaml
    /// </summary>
    public partial class ReportABugMainWindow : Window
    {
        private string userMessage;
        private string issueCategory;
        private string generalDescription;
        /// <summary>
        /// Full paths in the order they were added. Nothing rejects duplicates, and a delete
        /// removes the first equal entry.
        /// </summary>
        private List<string> attachedFilesPath = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportABugMainWindow"/> class.
        /// </summary>
        public ReportABugMainWindow()
        {
            InitializeComponent();
            Owner = IoC.Resolve<MainWindow>();

            var BaseName = ApplicationContext.Current.Settings.Translations;
            try
            {
                // The dictionary name is the configured translations prefix plus
                // "StringResources". If this throws, the error is only logged and the window still
                // opens.
                ResxLocalizationProvider.SetDefaultDictionary(this, BaseName + "StringResources");
            }
            catch (Exception)
            {
                Log.DefaultLogger.LogError("Missing resources for translations: " + BaseName);
            }

            // Text equal to the localized "IssueDescription" string counts as the placeholder.
            // Clicking into the box clears it and switches the text to black.
            IssueDescriptionContainer.GotMouseCapture += (s, a) =>
            {
                if (IssueDescriptionContainer.Text == Utils.Localization.GetUIString("IssueDescription"))
                {
                    IssueDescriptionContainer.Text = string.Empty;
                    IssueDescriptionContainer.Foreground = Brushes.Black;
                }
            };

            // An empty box gets the placeholder back, drawn in translucent grey (alpha 100).
            IssueDescriptionContainer.LostFocus += (s, a) =>
            {
                if (IssueDescriptionContainer.Text == string.Empty)
                {
                    IssueDescriptionContainer.Text = Utils.Localization.GetUIString("IssueDescription");
                    IssueDescriptionContainer.Foreground = new SolidColorBrush(Color.FromArgb(100, 40, 40, 40));
                }
            };

            // Keeps the grey brush whenever the text matches the placeholder, including after
            // LostFocus restores it.
            IssueDescriptionContainer.TextChanged += (s, a) =>
                {
                    if (IssueDescriptionContainer.Text == Utils.Localization.GetUIString("IssueDescription"))
                    {
                        IssueDescriptionContainer.Foreground = new SolidColorBrush(Color.FromArgb(100, 40, 40, 40));
                    }
                };

            AttachAFile.MouseEnter += (s, a) =>
                {
                    // The hover line appears only while nothing is attached.
                    if (attachedFilesPath.Count == 0)
                        MouseOverLine.Visibility = Visibility.Visible;
                };

            AttachAFile.MouseLeave += (s, a) =>
                {
                    MouseOverLine.Visibility = Visibility.Collapsed;
                };
        }

        void AttachAFileButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // With five files already attached, the limit label is shown and no dialog opens.
            if (attachedFilesPath.Count >= 5)
            {
                MaxAlloewFilesLabel.Visibility = Visibility.Visible;
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Images (.png)|*.png|Text Files (.txt)|*.txt";
            openFileDialog.ShowDialog();

            string attachedFilePath;
            TextBlock tb = new TextBlock() { FontFamily = new System.Windows.Media.FontFamily("Roboto-Regular"), Width = 50, TextTrimming = TextTrimming.CharacterEllipsis };

            // The dialog result is ignored, so a cancelled dialog is detected here by an empty
            // FileName.
            if (openFileDialog.FileName != string.Empty)
            {
                attachedFilePath = openFileDialog.FileName;

                // Files larger than 10,000,000 bytes are skipped without any message.
                if (new FileInfo(attachedFilePath).Length > 10000000)
                    return;

                // The loop scans back for the last backslash and keeps the text from there,
                // turning that backslash into a space. For example, "C:\logs\a.txt" becomes "
                // a.txt". Index 0 is never checked, and with no backslash the name stays empty.
                for (int i = attachedFilePath.Length - 1; i > 0; i--)
                {
                    if (attachedFilePath[i] == '\\')
                    {
                        tb.Text = attachedFilePath.Substring(i, attachedFilePath.Length - i).Replace('\\', ' ');
                        break;
                    }
                }

                var btn = new Button() { VerticalAlignment = System.Windows.VerticalAlignment.Top, Background = Brushes.Transparent, Width = 15, Height = 15 };
                btn.Style = (Style)FindResource("DeleteFileButtonStyle");
                // The lambda captures this path, text block and button, so each delete button
                // removes only its own pair.
                btn.Click += (s, a) =>
                    {
                        attachedFilesPath.Remove(attachedFilePath);
                        AttachedFilesContainer.Children.Remove(btn);
                        AttachedFilesContainer.Children.Remove(tb);

                        if (attachedFilesPath.Count == 0)
                            AttachAFileLabel.Visibility = Visibility.Visible;

                        // Below five files, the limit label is hidden again.
                        if (attachedFilesPath.Count < 5)
                            MaxAlloewFilesLabel.Visibility = Visibility.Collapsed;
                    };

                AttachAFileLabel.Visibility = Visibility.Collapsed;

                attachedFilesPath.Add(attachedFilePath);
                AttachedFilesContainer.Children.Add(tb);
                AttachedFilesContainer.Children.Add(btn);
            }

            
        }

        void SendButtonClickEvent(object sender, EventArgs e)
        {
            // This window closes first, then the same list instance goes to the progress window
            // along with the captured texts.
            userMessage = IssueDescriptionContainer.Text;
            issueCategory = IssueCategory.Text;
            Close();
            var bugProgressWindow = new ReportABugProgressWindow(attachedFilesPath, userMessage, issueCategory);
            bugProgressWindow.Show();
        }

        void CloseButtonClickEvent(object sender, EventArgs e)
        {
            Close();
        }




    }
}
