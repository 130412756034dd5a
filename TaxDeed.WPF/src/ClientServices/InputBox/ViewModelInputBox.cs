/*
 * Bindable holder for an input dialog's title, prompt and answer. Each setter stores the value,
 * then raises PropertyChanged with the property's name so bound controls refresh.
 */
using System.ComponentModel;

namespace TaxDeed.WPF.ClientServices.InputBox
{
    #region ViewModelInputBox

    public class ViewModelInputBox : INotifyPropertyChanged
    {
        private string _title;
        private string _prompt;
        private string _answer;

        public event PropertyChangedEventHandler PropertyChanged;
        public string Title
        {
            get { return _title; }
            set { 
                _title = value;
                // PropertyChanged is raised on every set, even when the value is unchanged. The
                // null check skips raising when nothing has subscribed.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Title"));
                }
            
            }
        }
        public string Prompt
        {
            get { return _prompt; }
            set { 
                _prompt = value; 
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Prompt"));
                }
            }
        }
        /// <summary>
        /// Property names are passed as string literals, so renaming a property needs the matching
        /// string changed too.
        /// </summary>
        public string Answer
        {
            get { return _answer; }
            set { 
                _answer = value; 
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Answer"));
                }
            }
        }

    }
    #endregion
}
