/*
 * Feeds a spinner with authentication sources behind one placeholder row. Position 0 maps to null
 * and shows "Please select". Every later position maps to the source one index lower. The indexer
 * is the only place that applies this offset. Both the closed view and the drop-down rows read
 * names through it, so they stay in step with Count.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using TalmeRia.App.Common.Activation;

namespace SpecDroid.Adapters
{
    public class AuthenticationSourceAdapter : BaseAdapter<AuthenticationSource>
    {
        private readonly AuthenticationSource[] _items;
        private readonly Activity _context;

        public AuthenticationSourceAdapter(Activity context, AuthenticationSource[] items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override AuthenticationSource this[int position]
        {
            get
            {
                // Example: with three items Count is 4, position 0 gives null and position 3 gives
                // _items[2].
                return position switch
                {
                    0 => null,
                    _ => _items[position - 1]
                };
            }
        }

        /// <summary>
        /// The extra row is for the placeholder, so an empty array still yields a count of 1.
        /// </summary>
        public override int Count => _items.Length + 1;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleSpinnerItem, null);

            var text = this[position]?.Name ?? "Please select";

            var textView = view.FindViewById<TextView>(Android.Resource.Id.Text1);

            textView.Text = text;

            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleSpinnerDropDownItem, null);

            var text = this[position]?.Name ?? "Please select";

            var textView = view.FindViewById<TextView>(Android.Resource.Id.Text1);

            textView.Text = text;

            return view;
        }
    }
}
