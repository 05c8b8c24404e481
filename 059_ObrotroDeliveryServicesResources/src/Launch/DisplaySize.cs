namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    /// <summary>
    /// Instances are built only through the Create factories, so DisplaySizeType always says which
    /// field is filled. Dimensions is set only for Absolute and Percentage only for Percentage. In
    /// every other case Dimensions stays null and Percentage stays 0.
    /// </summary>
    public class DisplaySize
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplaySize"/> class for absolute sizing
        /// </summary>
        /// <param name="x">x-axis</param>
        /// <param name="y">y-axis</param>
        public static DisplaySize CreateAbsolute(int x, int y) 
        {
			return new DisplaySize
			{
				DisplaySizeType = DisplaySizeType.Absolute,
				Dimensions = new Rectangle(x, y)
			};
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplaySize"/> class for percentage based sizing.
        /// </summary>
        /// <param name="percent">The percentage value</param>
        public static DisplaySize CreatePercentage(int percent) 
        {
			return new DisplaySize
			{ 
				DisplaySizeType = DisplaySizeType.Percentage,
			    Percentage = percent
			};
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplaySize"/> class for fullscreen sizing.
        /// </summary>
        public static DisplaySize CreateFullscreen()
        {
	        return new DisplaySize
	        {
		        DisplaySizeType = DisplaySizeType.FullScreen
	        };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplaySize"/> class for seamless sizing.
        /// </summary>
        public static DisplaySize CreateSeamless() 
        {
			return new DisplaySize
			{
				DisplaySizeType = DisplaySizeType.Seamless
			};
        }

	    /// <summary>
	    /// The constructor is private so that no caller can pair a type with a mismatched payload.
	    /// </summary>
	    private DisplaySize()
	    {
	    }

        public DisplaySizeType DisplaySizeType { get; private set; }

        public Rectangle Dimensions { get; private set; }

        public int Percentage { get; private set; }
    }
}
