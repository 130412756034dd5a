using System.Windows.Media;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// Contains the settings for printing.
    /// </summary>
    public class PrintSettings
    {
        /// <summary>
        /// Gets or sets the group header background color.
        /// </summary>
        /// <value>The group header background color.</value>
        public Color GroupHeaderBackground
        {
            // Color is a struct, so an unset value is default(Color), which is transparent.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the header background color.
        /// </summary>
        /// <value>The header background color.</value>
        public Color HeaderBackground
        {
            // Left unset, this is transparent as well.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the row background color.
        /// </summary>
        /// <value>The row background color.</value>
        public Color RowBackground
        {
            // Left unset, rows get a transparent background.
            get;
            set;
        }
    }
}
