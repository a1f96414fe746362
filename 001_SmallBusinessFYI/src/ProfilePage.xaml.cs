/*
 * Binds the page to an AppSettings instance and lets the user pick a state from
 * AppSettings.STATES, storing the chosen pair's key as StateName and its value as StateCode.
 * Arriving with an "isnew" query key shows the intro panel only before the profile was first set,
 * then marks it set; otherwise the stored state is reselected in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SmallBusinessFYI.Control;

namespace SmallBusinessFYI
{
    public partial class ProfilePage : PhoneApplicationPage
    {
        AppSettings settings = new AppSettings();

        public ProfilePage()
        {
            InitializeComponent();
            this.DataContext = settings;

            listStates.ItemsSource = AppSettings.STATES;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (NavigationContext.QueryString.ContainsKey("isnew"))
            {
                // IsProfileSet is read before the next line sets it, so the intro appears only on
                // the first such visit.
                panelIntro.Visibility = (settings.IsProfileSet) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                settings.IsProfileSet = true;
            }
            else
            {
                // Matches list entries by key against the stored name; with no match the selection
                // stays unchanged.
                var v = from x in listStates.Items where ((KeyValuePair<string, string>)x).Key == settings.StateName select x;
                if (v.Count() > 0)
                {
                    listStates.SelectedItem = v.First();
                }
            }
        }

        private void textBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder is cleared so typing starts empty.
            if ((sender as TextBox).Text == "[not set]")
            {
                (sender as TextBox).Text = string.Empty;
            }
            panelIntro.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void listStates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection or multi-item changes are ignored, and entries with an empty value leave
            // the stored state unchanged.
            if (e.AddedItems != null && e.AddedItems.Count == 1)
            {
                var selected = (KeyValuePair<string, string>)e.AddedItems[0];
                if (!string.IsNullOrEmpty(selected.Value))
                {
                    settings.StateCode = selected.Value;
                    settings.StateName = selected.Key;
                }
            }
        }

        private void appbar_back_Click(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }   
        }
    }
}
