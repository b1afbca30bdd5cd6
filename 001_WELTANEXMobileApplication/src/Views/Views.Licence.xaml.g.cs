namespace WELTANEX.Mobile.Application.Views {
    using Xamarin.Forms;
    
    
    /// <summary>
    /// Licence
    /// </summary>
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Licence.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public class Licence : global::Xamarin.Forms.ContentPage {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        global::Xamarin.Forms.WebView licenceInfo;
        
        public Licence() {
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Licence));
            licenceInfo = this.FindByName<global::Xamarin.Forms.WebView>("licenceInfo");
        }
    }
}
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
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Login.xaml")]
    public class Login : global::Xamarin.Forms.ContentPage, WELTANEX.Mobile.Application.ViewModels.ILoginPageView, System.ComponentModel.INotifyPropertyChanged {
        
        public WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private WELTANEX.Mobile.Application.Auth.LoginWebView LoginWebView;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ActivityIndicator activityInd;

        public WELTANEX.Mobile.Application.Interfaces.ILoginView WebView 
        {
            get => LoginWebView;
        }

        public Login() {
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged() {
            if(this.BindingContext == null)
                return;
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = (WELTANEX.Mobile.Application.ViewModels.LoginViewModel)this.BindingContext;
            viewModel.View = this;
        }
        
        protected override bool OnBackButtonPressed() {
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = this.BindingContext as WELTANEX.Mobile.Application.ViewModels.LoginViewModel;
            viewModel?.GoBackCommand.Execute(null);
            return true;
        }
        
        private void bntGoBack_Clicked(object sender, System.EventArgs e) {
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = this.BindingContext as WELTANEX.Mobile.Application.ViewModels.LoginViewModel;
            viewModel?.GoBackCommand.Execute(null);
        }
        
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e) {
            WELTANEX.Mobile.Application.ViewModels.LoginViewModel viewModel = this.BindingContext as WELTANEX.Mobile.Application.ViewModels.LoginViewModel;
            viewModel?.ChangeDatacenterCommand.Execute(null);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Login));
            LoginWebView = this.FindByName<WELTANEX.Mobile.Application.Auth.LoginWebView>("LoginWebView");
            activityInd = this.FindByName<global::Xamarin.Forms.ActivityIndicator>("activityInd");
        }
    }
}
