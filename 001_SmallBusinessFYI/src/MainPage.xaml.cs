/*
 * Code-behind for the main page. It shows the search control until federal data has loaded, and
 * starts a load through the shared view model when the user searches. It hides the progress bar
 * whenever the view model reports a change. Selecting an item stores it on the view model and
 * opens the item page.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using SmallBusinessFYI.Code;
using GalleTo.Code;

namespace SmallBusinessFYI
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
 
            // The page binds to the app-wide view model, so its lists show whatever that model has
            // loaded.
            this.DataContext = App.ViewModel;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            // Every property change hides the progress bar, and an ErrorMessage change also shows
            // a message box.
            App.ViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            searchControl1.OnSearch += new EventHandler(searchControl1_OnSearch);
         
        }

        /// <summary>
        /// Hides the search control and shows the progress bar, which stays visible until the view
        /// model next raises a property change.
        /// </summary>
        void searchControl1_OnSearch(object sender, EventArgs e)
        {
            App.ViewModel.LoadFederalData(searchControl1.SearchTerm, null);
            searchControl1.Visibility = System.Windows.Visibility.Collapsed;
            performanceProgressBar1.Visibility = System.Windows.Visibility.Visible;
        }

       /// <summary>
       /// Pressing back while the search control is open only closes it and cancels the navigation.
       /// Otherwise back behaves as usual.
       /// </summary>
       protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (searchControl1.Visibility == System.Windows.Visibility.Visible)
            {
                searchControl1.Visibility = System.Windows.Visibility.Collapsed;
                e.Cancel = true;
            }
        }
        /// <summary>
        /// If nothing has loaded yet, the search control opens so the user can start a search.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (App.ViewModel.IsFederalDataLoaded)
            {
                performanceProgressBar1.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                searchControl1.Visibility = System.Windows.Visibility.Visible;
            }
        }
 

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ErrorMessage")
            {
                // The text is fixed, and the ErrorMessage value itself is not shown.
                MessageBox.Show("No results could be located for your criteria at this time", "Search", MessageBoxButton.OK);
            }
            performanceProgressBar1.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ApplicationBarIconButtonBack_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }
 
        /// <summary>
        /// When the selection is cleared, or the item is not an ISBAItem, the cast gives null and
        /// nothing happens.
        /// </summary>
        private void EVLEVIAItem_Navigate(object sender, SelectionChangedEventArgs e)
        {
            ListBox l = sender as ListBox;
            var item = l.SelectedItem as ISBAItem;
            if (item == null)
            {
                return;
            }
            App.ViewModel.CurrentItem = item;
            this.NavigationService.Navigate(new Uri("/Views/EVLEVIAItemPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarRefresh_Click(object sender, EventArgs e)
        {
            // Re-assigns the view model's grant-loan list to the list box.
            GrantLoanListBox.ItemsSource = App.ViewModel.GrantLoans;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            searchControl1.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
