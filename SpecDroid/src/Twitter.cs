/*
 * Shows one fixed web page in the layout's WebView, with JavaScript on and a plain WebViewClient
 * so that followed links load inside the view instead of an outside browser.
 */
using Android.App;
using Android.OS;
using Android.Webkit;

namespace SpecDroid
{
    [Activity(Label = "Twitter")]
    public class Twitter : Activity
    {
        private WebView web_view;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Twitter);
            web_view = FindViewById<WebView>(Resource.Id.TwitterWebView);
            web_view.Settings.JavaScriptEnabled = true;
            web_view.SetWebViewClient(new WebViewClient());
            web_view.LoadUrl("http://www.twitter.com/example");
        }
    }
}
