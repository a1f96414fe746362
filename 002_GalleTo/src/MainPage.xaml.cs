/*
 * Code-behind for the main page: binds it to the shared App.ViewModel, reloads all data from the
 * refresh button, reloads offices when officeTypeControl1 closes, and opens a tapped result's Url
 * in the phone's web browser.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using GalleTo.Code;

namespace GalleTo
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            App.ViewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            // Type and ZipCode are read when the control closes, so the search uses their values
            // at that moment.
            officeTypeControl1.OnClose += (sender, e) => App.ViewModel.LoadOffices(officeTypeControl1.Type, officeTypeControl1.ZipCode);
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void ApplicationBarIconButtonBack_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void EVLEVIAItem_Navigate(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            // A cleared selection, or an item that is not an ISBAItem, yields null and is ignored.
            var evleviaItem = lb.SelectedItem as ISBAItem;
            if (evleviaItem == null)
            {
                return;
            }

            WebBrowserTask wbTask = new WebBrowserTask();
            // Url must be absolute; a relative or empty value makes the Uri constructor throw
            // here.
            wbTask.Uri = new Uri(evleviaItem.Url, UriKind.Absolute);
            wbTask.Show();
        }

        private void ApplicationBarRefresh_Click(object sender, EventArgs e)
        {
            App.ViewModel.LoadData();
        }
    }
}
