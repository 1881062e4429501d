/*
 * A small tier badge: it inflates the Tier_Icon layout and, each time TierId is set, writes the
 * tier label, tints the text background with that tier's colour and sets white text. Ids 1 to 5
 * are labelled; any other id, 0 included, yields an empty label and the badge is hidden while
 * keeping its space.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class TierIconView : LinearLayout
    {
        public int TierId
        {
            get { return _tierId; }
            set
            {
                _tierId = value;
                Update();
            }
        }
        private int _tierId;

        private Android.Graphics.Color TierColour => TierId switch
        {
            1 => Android.Graphics.Color.Rgb(70, 68, 66),
            2 => Android.Graphics.Color.Rgb(254, 53, 49),
            3 => Android.Graphics.Color.Rgb(63, 177, 220),
            4 => Android.Graphics.Color.Rgb(137, 101, 162),
            5 => Android.Graphics.Color.Rgb(127, 182, 28),
            _ => Android.Graphics.Color.Rgb(187, 2, 2),
        };

        /// <summary>
        /// The labels do not follow the digits: id 4 shows "T4i" and id 5 shows "T4", on purple and
        /// green tints respectively.
        /// </summary>
        private string TierText => TierId switch
        {
            1 => "T1",
            2 => "T2",
            3 => "T3",
            4 => "T4i",
            5 => "T4",
            _ => ""
        };

        public TierIconView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public TierIconView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public TierIconView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private Android.Widget.TextView _tvTier;
        private void Initialize(Context context)
        {
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.Tier_Icon, this);
            _tvTier = view.FindViewById<TextView>(Resource.Id.TierText);
        }

        /// <summary>
        /// Runs only from the TierId setter, so a new badge shows the layout's own text until
        /// TierId is first assigned.
        /// </summary>
        private void Update()
        {
            _tvTier.Text = TierText;

            _tvTier.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(TierColour);
            _tvTier.SetTextColor(Android.Graphics.Color.White);
            // Invisible rather than Gone, so a row without a tier keeps the badge's width and
            // stays aligned with the others.
            _tvTier.Visibility = string.IsNullOrEmpty(TierText)
                ? ViewStates.Invisible
                : ViewStates.Visible;
        }
    }
}
