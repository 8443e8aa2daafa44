/*
 * Builds an HTML page that embeds a video in an iframe and loads it into the VideoPlayer web view
 * when the page is constructed. The page also defines a script function, stopvideo, that the
 * disappearing handler calls to halt playback before the base handler runs.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FleetApp.Ui.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerPage : ContentPage
    {
        public PlayerPage()
        {
            // Must run before VideoPlayer is used below, since it creates the XAML-declared
            // controls.
            InitializeComponent();
            // The &amp; escape keeps the query string valid inside the HTML attribute.
            var videoIframe =
                "<iframe class=\"video\" src=\"https://www.youtube-nocookie.com/embed/J_kZ4Z_PcYQ?rel=0&amp;showinfo=0\" frameborder=\"0\" allowfullscreen></iframe>";
            // The CSS makes the iframe fill the whole view; stopvideo assigns each iframe's src to
            // itself, reloading it and so stopping playback.
            string videoHtml =
                "<!DOCTYPE html>" +
                    "<html> " +
                        "<head> " +
                            "<style> " +
                                ".container { position:relative; width:100%; height:100%; padding-bottom:0; }" +
                                ".video { position:absolute; top:0; left:0; width:100%; height:100%; border:0; overflow:hidden; }" +
                            "</style> " +
                        "</head> " +
                        "<body> " +
                            videoIframe +
                        "<script>" +
                            "function stopvideo() {" +
                                "var iframes = document.getElementsByTagName(\"iframe\");" +
                                "if (iframes != null)" +
                                "{ " +
                                    "for (var i = 0; i < iframes.length; i++){" +
                                        "iframes[i].src = iframes[i].src; " +
                                    "}" +
                                "}" +
                            "}" +
                        "</script>" +
                        "</body>" +
                    "</html>";

            VideoPlayer.Source = new HtmlWebViewSource
            {
                Html = videoHtml
            };
        }
        protected override async void OnDisappearing()
        {
            // Eval starts the script in the loaded page and does not wait for it to finish.
            VideoPlayer.Eval("stopvideo()");
            // With async void, the caller continues at once; base.OnDisappearing runs only after
            // this 6000 ms delay.
            await Task.Delay(6000);
            base.OnDisappearing();
        }
    }
}
