/*
 * Shows the file whose name UserSettings holds, as set by the Library. It first resets ShowNow to
 * 0. The title is the machine model plus the file's description when the filename maps to a
 * machine, otherwise the filename. PDFs go to an external viewer and this screen closes; other
 * files load into a WebView with zoom enabled.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;

namespace SpecDroid
{
    [Activity (Label = "Media")]
    public class Media : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var SQL = "Update UserSettings set ShowNow = 0";
            SCTools.UpdateDB(SQL);
            SetContentView(Resource.Layout.media);
            var title="Library";
            var Filename = SCTools.UserFilename();
            string machineId = SCTools.Machine_ID_From_Filename(Filename);

            // An empty id means the file is linked to no machine, so the raw filename becomes the
            // title.
            if (machineId!="") {
              title = SCTools.MachineModel(Convert.ToInt32(machineId))+ " " + SCTools.Description_From_Filename(Filename);
            } else {
              title = Filename;
            }
            Window.SetTitle(title);
            String pdfFilePath = GlobalVars.pdfDirectory + "/" + Filename;
            // A WebView renders no PDF, so a PDF goes to the device's viewer, as the Library hands
            // it over, and this screen closes.
            if (SCTools.GetFileExtension(Filename).ToLower() == "pdf")
            {
                // The file's content URI is passed with read permission so the outside viewer can
                // open it from app storage.
                Intent pdfOpenIntent = new Intent(Intent.ActionView);
                pdfOpenIntent.SetDataAndType(Android.Support.V4.Content.FileProvider.GetUriForFile(Application.Context, "com.talmeria.fileprovider", new Java.IO.File(pdfFilePath)), "application/pdf");
                pdfOpenIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
                try
                {
                    StartActivity(pdfOpenIntent);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(this, "No Application Available to View PDF", ToastLength.Long).Show();
                }
                Finish();
                return;
            }

            WebView webView = FindViewById <WebView>(Resource.Id.wv1);
            // The WebView is used only if the layout provides it. Otherwise the screen keeps only
            // its title.
            if (webView != null) {
              // The file: URL is built from the PDF directory path and the filename.
              string viewerUrl = "file:///" + pdfFilePath;
              webView.Settings.SetSupportZoom(true);
              webView.Settings.BuiltInZoomControls = true;
              webView.LoadUrl(viewerUrl);
                }
        }
    }
}
