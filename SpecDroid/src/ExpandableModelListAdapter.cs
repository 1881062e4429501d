/*
 * Backs an ExpandableListView with two parallel lists: groups holds the header strings, and
 * children holds the rows under each header at the same index. Group rows show only the header
 * text in the Manufacturer layout. Child rows fill a text view plus tier and stage icon views from
 * a ModelTableItem in the Model layout. Both row kinds reuse the convertView they are given and
 * inflate a new one only when it is null.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class ExpandableModelListAdapter : BaseExpandableListAdapter
    {
        List<String> groups = new List<String>();
        /// <summary>
        /// Must hold one inner list for each entry in groups, because GetChildrenCount and
        /// GetChildView index it by group position.
        /// </summary>
        List<List<ModelTableItem>> children = new List<List<ModelTableItem>>();
        Activity context;

        public ExpandableModelListAdapter(Activity context, List<String> groups, List<List<ModelTableItem>> children)
        {
            this.context = context;
            this.groups = groups;
            this.children = children;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Returns the item's Model value, the same value shown as the row text, rather than
            // the ModelTableItem itself.
            return children[groupPosition][childPosition].Model;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // Child ids restart at 0 in each group, so they are unique only within their own
            // group.
            return childPosition;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = context.LayoutInflater.Inflate(Resource.Layout.Model, null);
            }
            var modelView = convertView.FindViewById<TextView>(Resource.Id.modelRowText);
            // Tier and stage are handed to the custom icon views as ids, and those views decide
            // how to draw them.
            var tierView = convertView.FindViewById<TierIconView>(Resource.Id.tierIcon);
            var stageView = convertView.FindViewById<StageIconView>(Resource.Id.manufacturerRowStage);
            var item = children[groupPosition][childPosition];

            tierView.TierId = item.Tier;
            stageView.StageId = item.Stage;
            modelView.Text = item.Model;
            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return children[groupPosition].Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return groups[groupPosition];
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // GetGroup hands back the header as a Java object, and the cast turns it back into a
            // .NET string.
            string group = (string)GetGroup(groupPosition);

            if (convertView == null)
            {
                convertView = context.LayoutInflater.Inflate(Resource.Layout.Manufacturer, null);
            }

            var groupTextView = (TextView)convertView.FindViewById(Resource.Id.manufacturerRowText);
            groupTextView.SetText(group, TextView.BufferType.Normal);

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get
            {
                return groups.Count;
            }
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }
    }
}
