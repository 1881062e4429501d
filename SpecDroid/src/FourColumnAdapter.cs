/*
 * Binds each TableItem to a four-column row, writing Text1 to Text4 into four TextViews and
 * styling them by the code in DT: S, H, U, or anything else as a data row. The Activity supplies
 * the inflater, resources and density, and the item list is held by reference and read by index in
 * Count, the indexer and GetView. Heights come from the GlobalVars helpers given the rounded
 * density, while text sizes are fixed point values set in each branch.
 */
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using System;
using System.Collections.Generic;

namespace SpecDroid
{
	public class FourColumnAdapter : BaseAdapter<TableItem>
	{
		List<TableItem> items;
		Activity context;

		public FourColumnAdapter(Activity context, List<TableItem> items) : base()
		{
			this.context = context;
			this.items = items;
		}
		/// <summary>
		/// The id is just the row index, so it follows the position rather than the item shown
		/// there.
		/// </summary>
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
			// Density rounded to an integer (1.5 becomes 2, 3.5 becomes 4) before it goes to the
			// GlobalVars height helpers.
			int dp = Convert.ToInt32(context.Resources.DisplayMetrics.Density);

			// Sizes are in points (1/72 inch), as used by SetTextSize below, so 8 pt is about 2.8
			// mm whatever the screen density.
			float HeaderSize = 8;
			float subHeaderSize = 7;
			float DataSize = 6;
			float FirstColumnDataSize = 6;
			string RowType = item.DT;

			// A recycled view that is not a LinearLayout is replaced by a fresh listviewitem4 row.
			// A reused one keeps what its last row set, which is why the branches below set
			// colors, heights and sizes on every column again.
			if (view == null || !(view is LinearLayout)) // otherwise create a new one
				view = context.LayoutInflater.Inflate(Resource.Layout.listviewitem4, null);

			// Bind Data to Fields
			TextView txt1 = view.FindViewById<TextView>(Resource.Id.txtListContent4_1);
			TextView txt2 = view.FindViewById<TextView>(Resource.Id.txtListContent4_2);
			TextView txt3 = view.FindViewById<TextView>(Resource.Id.txtListContent4_3);
			TextView txt4 = view.FindViewById<TextView>(Resource.Id.txtListContent4_4);

			txt1.SetText(item.Text1, TextView.BufferType.Normal);
			txt2.SetText(item.Text2, TextView.BufferType.Normal);
			txt3.SetText(item.Text3, TextView.BufferType.Normal);
			txt4.SetText(item.Text4, TextView.BufferType.Normal);

			// The first column's layout params are replaced on every bind: weight 1 for S, H and U
			// rows and 25 for data rows, so a recycled view never keeps the weight of the row it
			// showed before.
			if (RowType == "S" || RowType == "H" || RowType == "U")
				txt1.LayoutParameters = new TableLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent, 1);
			else
				txt1.LayoutParameters = new TableLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent, 25);

			if (RowType == "S")
			{
				txt1.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt2.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt3.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt4.SetBackgroundColor(Color.Rgb(239, 239, 239));

				txt1.SetTextColor(Android.Graphics.Color.DarkRed);
				txt2.SetTextColor(Android.Graphics.Color.DarkRed);
				txt3.SetTextColor(Android.Graphics.Color.DarkRed);
				txt4.SetTextColor(Android.Graphics.Color.DarkRed);
				// Positions 0 and 1 take the first-section height and any later S row takes the
				// section height; an S row at position 5, for example, uses sectionHeight.
				if (position > 1)
				{
					txt1.SetHeight(GlobalVars.sectionHeight(dp));
					txt2.SetHeight(GlobalVars.sectionHeight(dp));
					txt3.SetHeight(GlobalVars.sectionHeight(dp));
					txt4.SetHeight(GlobalVars.sectionHeight(dp));
				}
				else
				{
					txt1.SetHeight(GlobalVars.firstSectionHeight(dp));
					txt2.SetHeight(GlobalVars.firstSectionHeight(dp));
					txt3.SetHeight(GlobalVars.firstSectionHeight(dp));
					txt4.SetHeight(GlobalVars.firstSectionHeight(dp));
				}
				txt1.SetTextSize(Android.Util.ComplexUnitType.Pt, HeaderSize);
				txt2.SetTextSize(Android.Util.ComplexUnitType.Pt, HeaderSize);
				txt3.SetTextSize(Android.Util.ComplexUnitType.Pt, HeaderSize);
				txt4.SetTextSize(Android.Util.ComplexUnitType.Pt, HeaderSize);
				// Only the first column gets bottom gravity, bold type and padding here; padding
				// is in pixels, 2 left and 12 bottom.
				txt1.Gravity = GravityFlags.Bottom;
				txt1.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
				txt1.SetPadding(2, 0, 0, 12);
			}
			else if (RowType == "H")
			{
				txt1.SetBackgroundColor(Android.Graphics.Color.Black);
				txt2.SetBackgroundColor(Android.Graphics.Color.Black);
				txt3.SetBackgroundColor(Android.Graphics.Color.Black);
				txt4.SetBackgroundColor(Android.Graphics.Color.Black);
				txt1.SetTextColor(Android.Graphics.Color.White);
				txt2.SetTextColor(Android.Graphics.Color.White);
				txt3.SetTextColor(Android.Graphics.Color.White);
				txt4.SetTextColor(Android.Graphics.Color.White);
				txt1.SetHeight(GlobalVars.headerHeight(dp));
				txt2.SetHeight(GlobalVars.headerHeight(dp));
				txt3.SetHeight(GlobalVars.headerHeight(dp));
				txt4.SetHeight(GlobalVars.headerHeight(dp));

				txt1.SetTextSize(Android.Util.ComplexUnitType.Pt, subHeaderSize);
				txt2.SetTextSize(Android.Util.ComplexUnitType.Pt, subHeaderSize);
				txt3.SetTextSize(Android.Util.ComplexUnitType.Pt, subHeaderSize);
				txt4.SetTextSize(Android.Util.ComplexUnitType.Pt, subHeaderSize);

				txt1.Gravity = GravityFlags.CenterVertical;
				txt1.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
				txt1.SetPadding(2, 0, 0, 0);
			}

			else if (RowType == "U")
			{
				txt1.SetBackgroundColor(Color.Silver);
				txt2.SetBackgroundColor(Color.Silver);
				txt3.SetBackgroundColor(Color.Silver);
				txt4.SetBackgroundColor(Color.Silver);
				txt1.SetTextColor(Android.Graphics.Color.Black);
				txt2.SetTextColor(Android.Graphics.Color.Black);
				txt3.SetTextColor(Android.Graphics.Color.Black);
				txt4.SetTextColor(Android.Graphics.Color.Black);

				// U rows use the subheader height but the data text size, 6 pt, rather than
				// subHeaderSize.
				txt1.SetHeight(GlobalVars.subHeaderHeight(dp));
				txt2.SetHeight(GlobalVars.subHeaderHeight(dp));
				txt3.SetHeight(GlobalVars.subHeaderHeight(dp));
				txt4.SetHeight(GlobalVars.subHeaderHeight(dp));

				txt1.SetTextSize(Android.Util.ComplexUnitType.Pt, DataSize);
				txt2.SetTextSize(Android.Util.ComplexUnitType.Pt, DataSize);
				txt3.SetTextSize(Android.Util.ComplexUnitType.Pt, DataSize);
				txt4.SetTextSize(Android.Util.ComplexUnitType.Pt, DataSize);

				txt1.Gravity = GravityFlags.CenterVertical;
				txt1.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
				txt1.SetPadding(2, 0, 0, 0);
			}

			else
			{
				// Every row type other than S, H and U, including a null DT, lands here and is
				// drawn as a data row.
				txt1.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt2.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt3.SetBackgroundColor(Color.Rgb(239, 239, 239));
				txt4.SetBackgroundColor(Color.Rgb(239, 239, 239));

				txt1.SetTextColor(Android.Graphics.Color.Black);
				txt2.SetTextColor(Android.Graphics.Color.Black);
				txt3.SetTextColor(Android.Graphics.Color.Black);
				txt4.SetTextColor(Android.Graphics.Color.Black);
				txt1.SetHeight(GlobalVars.dataHeight(dp));
				txt2.SetHeight(GlobalVars.dataHeight(dp));
				txt3.SetHeight(GlobalVars.dataHeight(dp));
				txt4.SetHeight(GlobalVars.dataHeight(dp));

				txt1.SetTextSize(Android.Util.ComplexUnitType.Pt, FirstColumnDataSize);
				txt2.SetTextSize(Android.Util.ComplexUnitType.Pt, FirstColumnDataSize);
				txt3.SetTextSize(Android.Util.ComplexUnitType.Pt, FirstColumnDataSize);
				txt4.SetTextSize(Android.Util.ComplexUnitType.Pt, FirstColumnDataSize);

				txt1.Gravity = GravityFlags.CenterVertical;
				// Columns two to four are centred only in this branch.
				txt2.Gravity = GravityFlags.Center;
				txt3.Gravity = GravityFlags.Center;
				txt4.Gravity = GravityFlags.Center;
				txt1.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
				txt1.SetPadding(2, 0, 0, 0);
			}

			return view;
		}
	}
}
