/*
 * Holds a title, description and checked flag for binding; only Checked raises PropertyChanged, so
 * views refresh on toggles but not when Title or Description change.
 */
using System.ComponentModel;

namespace com.albedex.velmevex.mobile.Views.PrivacyPolicy;

public class PrivacyPolicyItem : INotifyPropertyChanged
{
    public string Title { get; set; }
    public string Description { get; set; }
    bool _checked { get; set; }
    public bool Checked
    {
        get => _checked;
        set
        {
            // Setting the current value again raises no event.
            if (value != _checked)
            {
                _checked = value;

                NotifyPropertyChanged("Checked");
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;


    void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
