/*
 * Supplies a list view with one single-text row per TableItem, styling the row by the code in the
 * item's DT field. The Activity gives the inflater, resources and screen density. The list is kept
 * by reference and read by index in Count, the indexer and GetView, so later changes to it show up
 * on the next call.
 */
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using System;
using System.Collections.Generic;

namespace SpecDroid
{
	public class CompetitorAdapter : BaseAdapter<TableItem>
	{
		List<TableItem> items;
		Activity context;

		public CompetitorAdapter(Activity context, List<TableItem> items) : base()
		{
			this.context = context;
			this.items = items;
		}
		public override long GetItemId(int position)
		{
			return position;
		}
		public override TableItem this[int position]
		{
			get { return items[position]; }
		}
		public override int Count
		{
			get { return items.Count; }
		}
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			TableItem item = items[position];
			View view = convertView; // re-use an existing view, if one is available
			// Screen density rounded to a whole number (1.5 gives 2, 2.625 gives 3), then passed
			// to the shared height helpers.
			int dp = Convert.ToInt32(context.Resources.DisplayMetrics.Density);

			float HeaderSize = 6;
			float DataSize = 5;
			string RowType = item.DT;

			if (view == null || !(view is LinearLayout)) // otherwise create a new one
				view = context.LayoutInflater.Inflate(Resource.Layout.listviewitem, null);

			view.FindViewById<TextView>(Resource.Id.txtListContent).Text = item.Text1;

			TextView txt = view.FindViewById<TextView>(Resource.Id.txtListContent);

			if (RowType == "S")
			{
				txt.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt.SetTextColor(Android.Graphics.Color.DarkRed);
				// Only S rows at positions 0 and 1 get the first-section height; S rows further
				// down use the section height.
				if (position > 1)
				{
					txt.SetHeight(GlobalVars.sectionHeight(dp));
				}
				else
				{
					txt.SetHeight(GlobalVars.firstSectionHeight(dp));
				}
				txt.SetTextSize(Android.Util.ComplexUnitType.Pt, HeaderSize);
				txt.Gravity = GravityFlags.Bottom;
				txt.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
				txt.SetPadding(2, 3, 0, 8);
			}
			else
			{
				txt.SetBackgroundColor(Android.Graphics.Color.Rgb(239, 239, 239));
				txt.SetTextColor(Android.Graphics.Color.Black);
				txt.SetHeight(GlobalVars.headerHeight(dp));
				txt.SetTextSize(Android.Util.ComplexUnitType.Pt, DataSize);
				txt.Gravity = GravityFlags.CenterVertical;
				txt.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
				txt.SetPadding(5, 0, 0, 0);
			}

			return view;
		}
	}
}
