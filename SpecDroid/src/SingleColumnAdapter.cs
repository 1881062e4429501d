/*
 * Lists TableItem entries as single-line cells of the Cell_Primary_Text layout, showing only each
 * item's Text1. Positions serve as ids and index the given list directly.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class SingleColumnAdapter : BaseAdapter<TableItem>
    {
        private List<TableItem> items;
        private Activity context;
        public SingleColumnAdapter (Activity context, List<TableItem> items)
        {
           this.context = context;
           this.items = items;
        }
        public override long GetItemId (int position)
        {
           return position;
        }
        public override TableItem this [int position] {
           get { return items[position]; }
           }
        public override int Count {
           get { return items.Count; }
        }
        public override View GetView (int position, View convertView, ViewGroup parent)
        {
           var item = items[position];
           View view = convertView;

           // Any recycled view is reused as is; inflating with a null parent means the layout's
           // root layout params are not applied.
           if (view == null)
               {
           view = context.LayoutInflater.Inflate(Resource.Layout.Cell_Primary_Text, null);
               }
           // Rewritten on every call, because a recycled cell still holds an earlier item's text.
           view.FindViewById<TextView>(Resource.Id.Text1).Text = item.Text1;
           return view;
        }
    }
}
