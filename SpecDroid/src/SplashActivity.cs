/*
 * Launcher entry point: it shows the splash theme, then starts MainScreen. NoHistory keeps it off
 * the back stack, so Back never returns here.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using System;
 
namespace SpecDroid
{
    [Activity(MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true, Exported = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            Console.WriteLine("Booting...");
 
            base.OnCreate(bundle);
 
            StartActivity(typeof(MainScreen));
        }
    }
}
