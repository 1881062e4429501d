/*
 * Feeds a ListView one row per ModelTableItem. The list is held by reference, so Count and the
 * indexer follow later changes to it. Each row shows the model name with its tier and stage
 * badges; the manufacturer is not shown.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class ModelTiersAdapter : BaseAdapter<ModelTableItem>
    {
        private readonly List<ModelTableItem> items;
        private readonly Activity context;

        public ModelTiersAdapter(Activity context, List<ModelTableItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so an item's id changes when the list is reordered.
            return position;
        }

        public override ModelTableItem this[int position]
        {
            get
            {
                return items[position];
            }
        }

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ModelTableItem item = items[position];

            View view = convertView;

            // Only a recycled LinearLayout is reused; anything else gets a fresh Model row,
            // inflated with parent for its layout params but not attached to it.
            if (view == null || !(view is LinearLayout))
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.Model, parent, false);
            }

            var modelView = view.FindViewById<TextView>(Resource.Id.modelRowText);
            var tierView = view.FindViewById<TierIconView>(Resource.Id.tierIcon);
            var stageView = view.FindViewById<StageIconView>(Resource.Id.manufacturerRowStage);
            tierView.TierId = item.Tier;
            stageView.StageId = item.Stage;

            modelView.Text = item.Model;

            return view;
        }
    }
}
