/*
 * Raises OnSearch when the user releases Enter in the searchTerm text box or taps the image.
 * Listeners get no data with the event and read the text through SearchTerm.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SmallBusinessFYI.Control
{
    public partial class SearchControl : UserControl
    {

        public event EventHandler OnSearch;

     

        public string SearchTerm
        {
            get
            {
                return searchTerm.Text;
            }
            set
            {
                 searchTerm.Text =  value;
            }
        }
        public SearchControl()
        {
            InitializeComponent();
        }

        private void searchTerm_KeyUp(object sender, KeyEventArgs e)
        {
            // Only a released Enter key raises the event; other keys just edit the text.
            if (e.Key == Key.Enter)
                if (OnSearch != null)
                    OnSearch(this, System.EventArgs.Empty);

        }

        private void Image_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (OnSearch != null)
                OnSearch(this, System.EventArgs.Empty);
        }
    }
}
