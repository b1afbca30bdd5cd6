using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Resources
{
    /// <summary>
    /// The App.xaml colours used from code.
    /// </summary>
    public static class Colors
    {
        /// <summary>Brimeto-Gray0</summary>
        public static readonly Color BrimetoGray0 = Color.FromHex("#E0E1E9");

        /// <summary>Brimeto-GrayLight</summary>
        public static readonly Color BrimetoGrayLight = Color.FromHex("#F1F1F6");

        /// <summary>Brimeto-Gray</summary>
        public static readonly Color BrimetoDarkGray = Color.FromHex("#252A2E");

        /// <summary>Brimeto-Blue</summary>
        public static readonly Color BrimetoBlue = Color.FromHex("#0063A3");

        /// <summary>Brimeto-PaleBlue</summary>
        public static readonly Color BrimetoPaleBlue = Color.FromHex("#DCEDF9");
    }
}
