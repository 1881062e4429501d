/*
 * Lists saved media files, with manufacturer, model, description, size and extension, sorted by
 * manufacturer and model. Tapping an entry opens it, and a long press asks before deleting it.
 * tableItems holds display text and tableValues holds filenames at the same positions, so a list
 * position maps straight to a file. Every reload, including after a delete, rebuilds both lists
 * and the adapter.
 */
using System;
using System.IO;
using Android.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace SpecDroid
{
    [Activity (Theme = "@style/Theme.Main",Label = "Media Library")]
    public class Library : Activity
    {
        /// <summary>
        /// Kept parallel with tableValues: position n is the display text for the filename at
        /// position n.
        /// </summary>
        private List<string> tableItems = new List<string>();
        private List<string> tableValues = new List<string>();
        private const int REQUEST_WRITE_EXTERNAL_STORAGE = 0;

        protected override void OnCreate(Bundle bundle)
        {
            // When CHKEXP reports expiry, the Expired screen is started and this activity is
            // finished.
            if (SCTools.CHKEXP()) {
                Console.WriteLine("EXPIRED!!!");
                Intent intent = new Intent(this,typeof(Expired));
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.SetFlags(ActivityFlags.NewTask);
                StartActivity(intent);
                Finish();
            }
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.library);
            Window.SetTitle("Media Library");
            setupListView();

            ListView listView = FindViewById<ListView> (Resource.Id.listView1);


          // The filename is captured at press time. OK deletes that file and Cancel only shows a
          // toast.
          listView.ItemLongClick += (object sender, AdapterView.ItemLongClickEventArgs e) => {
            var position = e.Position;
            var selectedValue = tableValues[position];
            AlertDialog.Builder alert = new AlertDialog.Builder (this);
            alert.SetTitle ("Delete Media");
            alert.SetMessage ("Delete this file?  (" + selectedValue + ")");

            alert.SetNegativeButton ("Cancel", delegate {
              cancelDelete();
            });
            alert.SetPositiveButton ("OK", delegate {
              deleteMedia(selectedValue);
            });

            alert.Show ();
        };

            listView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {


                    OpenMedia(e.Position);
          };
        }
        private void OpenMedia(int row)
        {
          var selectedValue = tableValues[row];
          // The filename is stored in UserSettings because Media reads it back from there. Quotes
          // are doubled, so "O'Neil.pdf" is written as 'O''Neil.pdf'.
          SCTools.UpdateDB("Update UserSettings Set Filename = '" + selectedValue.Replace("'", "''") + "' ");
          // PDFs open in an external viewer from here; every other type goes to the Media screen.
          if(SCTools.GetFileExtension(selectedValue).ToLower() == "pdf") {
            OpenPDF(selectedValue);
              return;
          }

          StartActivity(typeof(Media));
        }

        private void OpenPDF(string selectedValue)
        {
          string pdfFilePath = GlobalVars.pdfDirectory + "/" + selectedValue;
          if(File.Exists(pdfFilePath)) {
              Java.IO.File file = new Java.IO.File(pdfFilePath);
              file.SetReadable(true);

              // A FileProvider content URI plus GrantReadUriPermission lets the outside viewer
              // read a file in app storage. NoHistory keeps the viewer out of the back stack.
              Android.Net.Uri fileUri = Android.Support.V4.Content.FileProvider.GetUriForFile(Application.Context, "com.talmeria.fileprovider", file);
              Intent pdfOpenIntent = new Intent(Intent.ActionView);
              pdfOpenIntent.SetDataAndType(fileUri, "application/pdf");

              pdfOpenIntent.SetFlags(ActivityFlags.NoHistory | ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
              try
              {
                  StartActivity(pdfOpenIntent);
              }
              catch (ActivityNotFoundException)
              {
                  RunOnUiThread(
                      () =>
                      {
                          Toast.MakeText(this, "No Application Available to View PDF", ToastLength.Long).Show();
                      });
              }
          } else {
            Toast.MakeText(this, "File not available!", ToastLength.Short).Show();
          }
        }

        /// <summary>
        /// Saved_Media is left-joined to descriptions, so files without one are still listed, with
        /// an empty Description. Manufacturer and model are looked up per row from Machine_ID.
        /// </summary>
        public void setupListView()
        {
            tableItems.Clear();
            tableValues.Clear();

            var cmdString = "Select Filename, Bytes, Machine_ID, Description from Saved_Media left outer join Machine_File_Description on Saved_Media.Description_ID = Machine_File_Description.ID ";
            System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable(cmdString);
            TextView emptyMessage = FindViewById<TextView>(Resource.Id.textView1);
            if (dt.Rows.Count == 0) {
                emptyMessage.Text = "Your media library is now empty.";
                emptyMessage.RefreshDrawableState();
            }else{
              emptyMessage.Text = "";
              emptyMessage.RefreshDrawableState();
              dt.Columns.Add("Manufacturer");
              dt.Columns.Add("Model");
              dt.Columns.Add("Machine");

                foreach (System.Data.DataRow row in dt.Rows)
                {
                  string manu = SCTools.MachineManufacturer(Convert.ToInt32(row["Machine_ID"]));
                  row["Manufacturer"] = manu;
                  string model = SCTools.MachineModel(Convert.ToInt32(row["Machine_ID"])).Trim();
                  // A null Description from the outer join reads as "" through ToString, so no
                  // description is appended.
                  if (row["Description"].ToString()!="") {
                    model = model + " " + row["Description"].ToString();
                  }

                  string ext = SCTools.GetFileExtension(row["Filename"].ToString());
                  row["Model"] = model;
                  // The display line is the manufacturer and model, followed in parentheses by the
                  // Filesize text and the extension.
                  row["Machine"] = manu + " " + model + " (" + SCTools.Filesize(Convert.ToDouble(row["Bytes"])) + " " + ext + ")";

              }
              System.Data.DataView dataview = dt.DefaultView;
              dataview.Sort = "Manufacturer, Model ASC";
              dt = dataview.ToTable();

              // The lists are filled from the sorted copy, so list positions follow the sort.
              foreach (System.Data.DataRow row in dt.Rows)
              {
                tableItems.Add(row["Machine"].ToString());
                tableValues.Add(row["Filename"].ToString());
              }
            }
                ListView listView = FindViewById<ListView> (Resource.Id.listView1);

                 // The adapter is set even when the table is empty, which clears any previous
                 // items.
                 var adapter = new ArrayAdapter<string>(this,Android.Resource.Layout.SimpleListItem1,tableItems);
                 listView.Adapter = adapter;
                 listView.RefreshDrawableState();
        }

        public void cancelDelete() {
          Toast.MakeText(this,"Cancelled."  , ToastLength.Short).Show();
        }

        public void deleteMedia(string Filename) {
          // The file is removed from the PDF directory, then its row with quotes doubled, and the
          // list is rebuilt so positions match again.
          var SQL = "Delete from Saved_Media where Filename = '" + Filename.Replace("'", "''") + "'";
          System.IO.File.Delete(GlobalVars.pdfDirectory + "/" + Filename);
          SCTools.UpdateDB(SQL);
          Toast.MakeText(this,Filename + " Deleted."  , ToastLength.Short).Show();
          setupListView();
        }
    }
}
