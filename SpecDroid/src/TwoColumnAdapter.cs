/*
 * Supplies a list view with TableItem rows, each drawn as two text columns styled by the row's DT
 * code. "S", "H" and "U" each get their own colours, height, text size and weight, and any other
 * code, null included, gets the data-row style. GetView reuses a recycled LinearLayout or inflates
 * the cell, writes both texts, then applies that style. Heights come from GlobalVars for the
 * screen density rounded to a whole number.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class TwoColumnAdapter : BaseAdapter<TableItem>
    {
        private List<TableItem> items;
        private Activity context;
        public TwoColumnAdapter (Activity context, List<TableItem> items)
        {
           this.context = context;
           this.items = items;
        }
        public override long GetItemId (int position)
        {
            // The position serves as the id, so an id names a place in the list, not a particular
            // item.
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
          // Density is a scale factor such as 0.75, 1.5 or 3.0. Convert.ToInt32 rounds to the
          // nearest whole number with ties to even, so 0.75 gives 1, 1.5 gives 2 and 2.5 gives 2.
          int dp = Convert.ToInt32(context.Resources.DisplayMetrics.Density);
          // Text sizes are in points and are applied below with ComplexUnitType.Pt: header1 for
          // "S" rows, header2 for "H", tablehead for "U" and tabledata for all others.
          float header1=8;
          float header2=7;
          float tablehead=6;
          float tabledata=6;
          TableItem item = items[position];
          View view = convertView;
          string celltype = item.DT;
          // A recycled view is kept only when it is a LinearLayout; otherwise a new cell is
          // inflated with attachToRoot false, since the list view adds the row to itself.
          if (view == null || !(view is LinearLayout))
          view = context.LayoutInflater.Inflate(Resource.Layout.Cell_Two_Column_Text, parent, false);

          TextView Col1 = view.FindViewById<TextView> (Resource.Id.Col1);
          TextView Col2 = view.FindViewById<TextView> (Resource.Id.Col2);

          Col1.SetText(item.Text1, TextView.BufferType.Normal);
          Col2.SetText(item.Text2, TextView.BufferType.Normal);

          // The third argument is Col1's layout weight: 1 for section, header and sub-header rows,
          // and 30 for data rows. Fresh parameters on every call stop a recycled cell from keeping
          // the weight of the row it showed before.
          if (celltype == "S" || celltype == "H" || celltype == "U")
          {
            Col1.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1f);
          } else {
            Col1.LayoutParameters = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 30);
          }

          if (celltype == "S")
          {
            Col1.SetBackgroundColor(Android.Graphics.Color.Rgb(239,239,239));
            Col2.SetBackgroundColor(Android.Graphics.Color.Rgb(239,239,239));
            Col1.SetTextColor(Android.Graphics.Color.DarkRed);
            Col2.SetTextColor(Android.Graphics.Color.DarkRed);

            // Rows at positions 0 and 1 take the first-section height; e.g. a section row at
            // position 1 uses firstSectionHeight, and one at position 2 uses sectionHeight.
            if( position > 1 ) {
            Col1.SetHeight(GlobalVars.sectionHeight(dp));
            Col2.SetHeight(GlobalVars.sectionHeight(dp));
              }
            else {
              Col1.SetHeight(GlobalVars.firstSectionHeight(dp));
              Col2.SetHeight(GlobalVars.firstSectionHeight(dp));
              }

            Col1.SetTextSize(Android.Util.ComplexUnitType.Pt,header1);
            Col2.SetTextSize(Android.Util.ComplexUnitType.Pt,header1);
            Col1.Gravity=GravityFlags.Bottom;
            Col1.SetTypeface(Android.Graphics.Typeface.Default,TypefaceStyle.Bold);
            // SetPadding takes pixels, not scaled by density: 2 on the left and 12 at the bottom,
            // which with bottom gravity lifts the section title above the cell's lower edge.
            Col1.SetPadding(2,0,0,12);
          }
          else if (celltype == "H")
          {
            Col1.SetBackgroundColor(Android.Graphics.Color.Black);
            Col2.SetBackgroundColor(Android.Graphics.Color.Black);
            Col1.SetTextColor(Android.Graphics.Color.White);
            Col2.SetTextColor(Android.Graphics.Color.White);
            Col1.SetHeight(GlobalVars.headerHeight(dp));
            Col2.SetHeight(GlobalVars.headerHeight(dp));
            Col1.SetTextSize(Android.Util.ComplexUnitType.Pt,header2);
            Col2.SetTextSize(Android.Util.ComplexUnitType.Pt,header2);
            Col1.Gravity=GravityFlags.CenterVertical;
            Col1.SetTypeface(Android.Graphics.Typeface.Default,TypefaceStyle.Bold);
            Col1.SetPadding(2,0,0,0);
          }
          else if (celltype == "U")
          {
            Col1.SetBackgroundColor(Android.Graphics.Color.Silver);
            Col2.SetBackgroundColor(Android.Graphics.Color.Silver);
            Col1.SetTextColor(Android.Graphics.Color.Black);
            Col2.SetTextColor(Android.Graphics.Color.Black);
            Col1.SetHeight(GlobalVars.subHeaderHeight(dp));
            Col2.SetHeight(GlobalVars.subHeaderHeight(dp));
            Col1.SetTextSize(Android.Util.ComplexUnitType.Pt,tablehead);
            Col2.SetTextSize(Android.Util.ComplexUnitType.Pt,tablehead);
            Col1.Gravity=GravityFlags.CenterVertical;
            Col1.SetTypeface(Android.Graphics.Typeface.Default,TypefaceStyle.Bold);
            Col1.SetPadding(2,0,0,0);
          }
          else
          {
            Col1.SetBackgroundColor(Android.Graphics.Color.Rgb(239,239,239));
            Col2.SetBackgroundColor(Android.Graphics.Color.Rgb(239,239,239));
            Col1.SetTextColor(Android.Graphics.Color.Black);
            Col2.SetTextColor(Android.Graphics.Color.Black);
            Col1.SetHeight(GlobalVars.dataHeight(dp));
            Col2.SetHeight(GlobalVars.dataHeight(dp));
            Col1.SetTextSize(Android.Util.ComplexUnitType.Pt,tabledata);
            Col2.SetTextSize(Android.Util.ComplexUnitType.Pt,tabledata);
            Col1.Gravity=GravityFlags.CenterVertical;
            Col2.Gravity=GravityFlags.CenterVertical;
            Col1.SetTypeface(Android.Graphics.Typeface.Default,TypefaceStyle.Normal);
            Col1.SetPadding(2,0,0,0);
          }
          return view;
        }
    }
}
