/*
 * A small stage badge: it inflates the Stage_Icon layout and, each time StageId is set, writes the
 * stage label, tints the text background with that stage's colour and sets white text. Ids 1 to 6
 * map to SI through SV; any other id, 0 included, yields an empty label and the badge is hidden.
 * For example, StageId 3 shows "SIIIA" on a light blue tint of 64, 177, 220.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class StageIconView : LinearLayout
    {
        public int StageId
        {
            get { return _stageId; }
            set
            {
                _stageId = value;
                Update();
            }
        }
        private int _stageId;

        /// <summary>
        /// Ids outside 1 to 6 fall to the dark red arm, but they also get an empty label, so Update
        /// hides the badge anyway.
        /// </summary>
        private Android.Graphics.Color StageColour => StageId switch
        {
            1 => Android.Graphics.Color.Rgb(70, 68, 66),
            2 => Android.Graphics.Color.Rgb(254, 52, 50),
            3 => Android.Graphics.Color.Rgb(64, 177, 220),
            4 => Android.Graphics.Color.Rgb(138, 102, 163),
            5 => Android.Graphics.Color.Rgb(128, 182, 28),
            6 => Android.Graphics.Color.Rgb(178, 52, 113),
            _ => Android.Graphics.Color.Rgb(188, 0, 0),
        };

        private string StageText => StageId switch
        {
            1 => "SI",
            2 => "SII",
            3 => "SIIIA",
            4 => "SIIIB",
            5 => "SIV",
            6 => "SV",
            _ => ""
        };

        public StageIconView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public StageIconView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public StageIconView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private Android.Widget.TextView _tvStage;
        private void Initialize(Context context)
        {
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.Stage_Icon, this);
            _tvStage = view.FindViewById<TextView>(Resource.Id.StageText);
        }

        /// <summary>
        /// Runs only from the StageId setter, so a new badge shows the layout's own text until
        /// StageId is first assigned.
        /// </summary>
        private void Update()
        {
            _tvStage.Text = StageText;
            _tvStage.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(StageColour);
            _tvStage.SetTextColor(Android.Graphics.Color.White);
            // Invisible rather than Gone, so a row without a stage keeps the badge's space and
            // stays aligned with rows that have one.
            _tvStage.Visibility = string.IsNullOrEmpty(StageText)
                ? ViewStates.Invisible
                : ViewStates.Visible;
        }
    }
}
