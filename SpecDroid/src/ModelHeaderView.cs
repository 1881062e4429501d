/*
 * A header row for one model: it inflates the ModelHeader layout into itself, keeps references to
 * the model and manufacturer text views and the stage and tier badges, and refreshes all four
 * whenever Model is assigned. A null Model blanks both texts and gives both badges id 0, which
 * hides them. SetTextSize resizes only the two texts, in points.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SpecDroid
{
    public class ModelHeaderView : LinearLayout
    {
        public ModelTableItem Model
        {
            get { return _model; }
            // Every assignment, even of the same item, redraws through Update.
            set
            {
                _model = value;
                Update();
            }
        }

        public ModelHeaderView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public ModelHeaderView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public ModelHeaderView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private Android.Widget.TextView _tvModel;
        private Android.Widget.TextView _tvManufacturer;
        private StageIconView _stageIconView;
        private TierIconView _tierIconView;
        private void Initialize(Context context)
        {
            // Inflating with this as root attaches the layout's views under this LinearLayout, so
            // the lookups below search this view's own children.
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.ModelHeader, this);

            _tvModel = view.FindViewById<TextView>(Resource.Id.modelRowText);
            _tvManufacturer = view.FindViewById<TextView>(Resource.Id.manufacturerRowText);
            _stageIconView = view.FindViewById<StageIconView>(Resource.Id.manufacturerRowStage);
            _tierIconView = view.FindViewById<TierIconView>(Resource.Id.tierIcon);
        }

        private ModelTableItem _model;
        private void Update()
        {
            _tvModel.Text = Model?.Model;
            _tvManufacturer.Text = Model?.Manufacturer;
            // A null model becomes id 0, which the icon views treat as unknown and hide.
            _stageIconView.StageId = Model?.Stage ?? 0;
            _tierIconView.TierId = Model?.Tier ?? 0;
        }

        public void SetTextSize(int size)
        {
            _tvModel.SetTextSize(Android.Util.ComplexUnitType.Pt, size);
            _tvManufacturer.SetTextSize(Android.Util.ComplexUnitType.Pt, size);
        }
    }
}
