namespace LanleTia.Support
{
    /// <summary>
    /// The zoom range of the browser and its preset sizes, each a multiple of the minimum.
    /// </summary>
    public class ZoomSliderData
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double SmallMultiplier { get; set; }

        public double MediumMultiplier { get; set; }

        public double LargeMultiplier { get; set; }

        public double ExtraLargeMultiplier { get; set; }

        public double Small
        {
            get { return Minimum * SmallMultiplier; }
        }

        public double Medium
        {
            get { return Minimum * MediumMultiplier; }
        }

        public double Large
        {
            get { return Minimum * LargeMultiplier; }
        }

        public double ExtraLarge
        {
            get { return Minimum * ExtraLargeMultiplier; }
        }
    }
}
