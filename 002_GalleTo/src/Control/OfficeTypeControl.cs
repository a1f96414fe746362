/*
 * A popup control for choosing one of four office types with radio buttons and typing a zip code.
 * The Type property pushes a value onto the buttons, and the Checked handler reads the buttons
 * back into the same _type field. The first button saves the zip text, hides the control and
 * raises OnClose. The second button only hides the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GalleTo.Code;

namespace GalleTo.Control
{
    public partial class OfficeTypeControl : UserControl
    {
        public OfficeTypeControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Starts as regional offices, which is also what settype falls back to when none of
        /// buttons 2, 3 or 4 is checked.
        /// </summary>
        private OFFICE_TYPE _type = OFFICE_TYPE.regionaloffices;
        
        public OFFICE_TYPE Type
        {
            get { return _type; }
            // Stores the value first and then checks the matching button, so the UI follows code
            // that sets Type.
            set { _type = value; gettype(); }
        }

        private string _zip = string.Empty;
        /// <summary>
        /// Stays empty until the first button is clicked, because only that click copies textZip
        /// into _zip.
        /// </summary>
        public string ZipCode { get { return _zip; } }

        /// <summary>
        /// The button fields are null until InitializeComponent assigns them after loading the
        /// markup, so calls made earlier return at once. Buttons are tested in the order 2, 3, 4,
        /// and the first checked one wins.
        /// </summary>
        private void settype()
        {
            if (radioButton1 == null)
                return;

            if (radioButton2.IsChecked == true)
                _type = OFFICE_TYPE.evlevia_resource_partner_offices;
            else if (radioButton3.IsChecked == true)
                _type = OFFICE_TYPE.districtoffices;
            else if (radioButton4.IsChecked == true)
                _type = OFFICE_TYPE.disasterfieldoffices;
            else
                _type = OFFICE_TYPE.regionaloffices;
        }

        private void gettype()
        {
            if (radioButton1 == null)
                return;

            switch (_type)
            {
                case OFFICE_TYPE.regionaloffices:
                    radioButton1.IsChecked = true;
                    break;
                case OFFICE_TYPE.districtoffices:
                    radioButton3.IsChecked = true;
                    break;
                case OFFICE_TYPE.evlevia_resource_partner_offices:
                    radioButton2.IsChecked = true;
                    break;
                case OFFICE_TYPE.disasterfieldoffices:
                    radioButton4.IsChecked = true;
                    break;
            }
        }

        private System.EventHandler OnCloseHandler;

        /// <summary>
        /// Wraps the private OnCloseHandler delegate, which stays null while no handler is
        /// attached; that is why button1_Click tests it before invoking.
        /// </summary>
        public event EventHandler OnClose
        {
            add
            {
                OnCloseHandler += value;
            }
            remove
            {
                OnCloseHandler -= value;
            }
        }

    
        private void button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hides the control without touching _zip or raising OnClose, so ZipCode keeps its
            // previous value.
            Visibility = System.Windows.Visibility.Collapsed;
        }
        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The zip is copied before OnClose is raised, so handlers that read ZipCode see the
            // text just entered.
            _zip = textZip.Text;
            Visibility = System.Windows.Visibility.Collapsed;
            if (OnCloseHandler != null)
            {
                OnCloseHandler(this, new System.EventArgs());
            }
        }
        private void radioButton1_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            settype();
        }
    }
}
