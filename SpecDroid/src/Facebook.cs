/*
 * Shows one fixed Facebook page in a WebView that fills the activity, with JavaScript enabled.
 */
using Android.App;
using Android.OS;
using Android.Webkit;

namespace SpecDroid
{
    [Activity(Label = "Facebook")]
    public class Facebook : Activity
    {
        private WebView web_view;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Facebook);
            web_view = FindViewById<WebView>(Resource.Id.FacebookWebView);
            web_view.Settings.JavaScriptEnabled = true;
            // A plain WebViewClient keeps followed links loading inside this WebView rather than
            // handing them to a browser app.
            web_view.SetWebViewClient(new WebViewClient());
            web_view.LoadUrl("http://www.facebook.com/pages/example-page/000000000000");
        }
    }
}
