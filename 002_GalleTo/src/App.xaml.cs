using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace GalleTo
{
    /// <summary>
    /// The start the phone calls: it holds the view model that every page shares and the frame
    /// that shows /MainPage.xaml.
    /// </summary>
    public class App : Application
    {
        private static MainViewModel viewModel = null;

        /// <summary>
        /// Made on first use, so all pages bind to the same instance.
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                {
                    viewModel = new MainViewModel();
                }
                return viewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
            RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}
