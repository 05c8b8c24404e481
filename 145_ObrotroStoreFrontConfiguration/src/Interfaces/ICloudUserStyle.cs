namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents the user interface style of a cloud customer
    /// </summary>
    public interface ICloudUserStyle
    {
        /// <summary>
        /// Colors and logos are plain strings whose format the type does not constrain.
        /// </summary>
        string BackgroundColor { get; set; }

        string TextColor { get; set; }

        string LinkColor { get; set; }

        string HeaderLogo { get; set; }

        string LogonLogo { get; set; }
    }
}
