using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace SmallBusinessFYI.Views
{
    /// <summary>
    /// Shows the item MainPage handed over through App.ViewModel.CurrentItem and opens its Url.
    /// </summary>
    public partial class EVLEVIAItemPage : PhoneApplicationPage
    {
        public EVLEVIAItemPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CurrentItem raises no change notification, so it is read on each visit.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            DataContext = App.ViewModel.CurrentItem;
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask task = new WebBrowserTask();
            task.Uri = new Uri(App.ViewModel.CurrentItem.Url, UriKind.Absolute);
            task.Show();
        }
    }
}
