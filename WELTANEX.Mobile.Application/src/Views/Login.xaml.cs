namespace WELTANEX.Mobile.Application.Views {
    using WELTANEX.Mobile.Application.Utilities;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using WELTANEX.Mobile.Application.Auth;
    using WELTANEX.Mobile.Application.Interfaces;
    using WELTANEX.Mobile.Application.Localization;
    using WELTANEX.Mobile.Application.ViewModels;
    using CALVINO.DataAccess;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;
    using FFImageLoading.Svg.Forms;

    
    /// <summary>
    /// Login
    /// </summary>
    public partial class Login : global::Xamarin.Forms.ContentPage, WELTANEX.Mobile.Application.ViewModels.ILoginPageView, System.ComponentModel.INotifyPropertyChanged {
        
        public WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel;
        
        /// <summary>
        /// Hands the view model the LoginWebView declared in XAML, typed only as ILoginView.
        /// </summary>
        public WELTANEX.Mobile.Application.Interfaces.ILoginView WebView 
        {
            get => LoginWebView;
        }

        public Login() {
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            if(this.BindingContext == null)
                return;
            // Any binding context other than a LoginViewModel throws InvalidCastException here.
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = (WELTANEX.Mobile.Application.ViewModels.LoginViewModel)this.BindingContext;
            // Gives the view model this page, so it can reach the page through ILoginPageView.
            viewModel.View = this;
        }
        
        protected override bool OnBackButtonPressed() {
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = this.BindingContext as WELTANEX.Mobile.Application.ViewModels.LoginViewModel;
            viewModel?.GoBackCommand.Execute(null);
            // Returning true stops the system back button from popping the page. Going back is
            // left to GoBackCommand, and nothing happens when the context is not a LoginViewModel.
            return true;
        }
        
        private void btnGoBack_Clicked(object sender, System.EventArgs e) {
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = this.BindingContext as WELTANEX.Mobile.Application.ViewModels.LoginViewModel;
            viewModel?.GoBackCommand.Execute(null);
        }
        
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e) {
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = this.BindingContext as WELTANEX.Mobile.Application.ViewModels.LoginViewModel;
            // Tapping does nothing unless the binding context is a LoginViewModel.
            viewModel?.ChangeDatacenterCommand.Execute(null);
        }
    }
}
