#pragma warning disable 1591

namespace GalleTo.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    
    
    public partial class MapPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Media.Animation.Storyboard myStoryboardEasingX;
        
        internal System.Windows.Media.Animation.DoubleAnimation easingAnimationX;
        
        internal System.Windows.Media.Animation.Storyboard myStoryboardEasingY;
        
        internal System.Windows.Media.Animation.DoubleAnimation easingAnimationY;

        internal System.Windows.Media.Animation.Storyboard myStoryboard;

        internal System.Windows.Controls.Grid ContentPanel2;
        
        internal System.Windows.Media.TranslateTransform MyAnimatedTranslateTransform;
        
        internal Microsoft.Phone.Controls.GestureListener MapImageListener;
        
        internal System.Windows.Controls.Image MapImage;
        
        internal System.Windows.Media.ScaleTransform MyAnimatedScaleTransform;
        
        internal System.Windows.Controls.TextBlock StatusLabel;
        
        internal Microsoft.Phone.Shell.ApplicationBarIconButton appbar_buttonBack;
        
        internal Microsoft.Phone.Shell.ApplicationBarIconButton appbar_buttonReset;
        
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem menuItemReset;
        
        internal Microsoft.Phone.Shell.ApplicationBarMenuItem menuItemHelp;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/GalleTo;component/Views/MapPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.myStoryboardEasingX = ((System.Windows.Media.Animation.Storyboard)(this.FindName("myStoryboardEasingX")));
            this.easingAnimationX = ((System.Windows.Media.Animation.DoubleAnimation)(this.FindName("easingAnimationX")));
            this.myStoryboardEasingY = ((System.Windows.Media.Animation.Storyboard)(this.FindName("myStoryboardEasingY")));
            this.easingAnimationY = ((System.Windows.Media.Animation.DoubleAnimation)(this.FindName("easingAnimationY")));
            this.myStoryboard = ((System.Windows.Media.Animation.Storyboard)(this.FindName("myStoryboard")));
            this.ContentPanel2 = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel2")));
            this.MyAnimatedTranslateTransform = ((System.Windows.Media.TranslateTransform)(this.FindName("MyAnimatedTranslateTransform")));
            this.MapImageListener = ((Microsoft.Phone.Controls.GestureListener)(this.FindName("MapImageListener")));
            this.MapImage = ((System.Windows.Controls.Image)(this.FindName("MapImage")));
            this.MyAnimatedScaleTransform = ((System.Windows.Media.ScaleTransform)(this.FindName("MyAnimatedScaleTransform")));
            this.StatusLabel = ((System.Windows.Controls.TextBlock)(this.FindName("StatusLabel")));
            this.appbar_buttonBack = ((Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("appbar_buttonBack")));
            this.appbar_buttonReset = ((Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("appbar_buttonReset")));
            this.menuItemReset = ((Microsoft.Phone.Shell.ApplicationBarMenuItem)(this.FindName("menuItemReset")));
            this.menuItemHelp = ((Microsoft.Phone.Shell.ApplicationBarMenuItem)(this.FindName("menuItemHelp")));
        }
    }
}

#pragma warning restore 1591
