/*
 * Shown when the subscription has run out: it picks a portrait or landscape theme from the display
 * rotation, shows the expired layout, and sends the user to Activate from the subscribe button or
 * the Back key. On creation it also queues SCTools.KillDB on the thread pool, which deletes the
 * database file and OEM row of the current subscription away from the UI thread.
 */
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    [Android.App.Activity(Theme = "@style/Theme.Expired", Label = "TalmeRia")]
    public class Expired : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var rotation = this.WindowManager.DefaultDisplay.Rotation;
            bool portrait = false;
            if (rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180) portrait = true;
            // SetTheme comes before SetContentView so the chosen theme styles the inflated layout;
            // Rotation0 and Rotation180 count as portrait, the two quarter turns as landscape.
            if (portrait) this.SetTheme(Resource.Style.Theme_Expired);
            else this.SetTheme(Resource.Style.Theme_Expired_Landscape);

            SetContentView(Resource.Layout.Expired);

            Button subBtn = FindViewById<Button>(Resource.Id.SubscribeButton);
            subBtn.Click += delegate
            {
                StartActivity(typeof(Activate));
            };

            // Nothing waits on this work item, so Activate can already be open while the wipe is
            // still running.
            ThreadPool.QueueUserWorkItem(state =>
            { SCTools.KillDB(); });
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                StartActivity(typeof(Activate));
                Finish();
            }
            return base.OnKeyDown(keyCode, e);
        }
    }
}
