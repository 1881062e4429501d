/*
 * Plain data for one model row: its name and manufacturer, plus the stage and tier ids that the
 * icon views draw.
 */
namespace SpecDroid
{
    public class ModelTableItem
    {
        public int Tier { get; set; }
        public int Stage { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
    }
}
