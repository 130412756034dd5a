/*
 * Supplies text for an about display by reading the running assembly's metadata on every property
 * read. Nothing is cached, and no change notification is raised.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class AboutViewModel : ViewModelBase, INotifyPropertyChanged
    {
       
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties
        public string Copyright
        {
            // Returns the first attribute whose exact runtime type is AssemblyCopyrightAttribute,
            // so a subclass would not match. An assembly without one yields an empty string.
            get
            {
                var assy = System.Reflection.Assembly.GetExecutingAssembly();
                Object[] attribs = assy.GetCustomAttributes(false);
                foreach (Object attrib in attribs)
                {
                    if (attrib.GetType() == typeof(AssemblyCopyrightAttribute))
                    {
                        var copyright = (AssemblyCopyrightAttribute)attrib;
                        return copyright.Copyright;
                    }
                }
                return string.Empty;
            }
        }
        public string VersionInfo
        {
            get { return "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
        #endregion
    }
}
