/*
 * Links a job to a project and reports changes to Completed and Comments through
 * INotifyPropertyChanged, naming the changed property. ID and the navigation properties raise no
 * notifications.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Syrizo.Models { 
public class ProjectJob : INotifyPropertyChanged
{
    private bool _completed;
    private string _comments;

    [Key]
    public int ID { get; set; }
    public virtual Project Project { get; set; }
    public virtual Job Job { get; set; }

    public bool Completed {
        get { return _completed; }
        set {
            // Only a real change notifies, so assigning the same value again keeps bound views
            // quiet.
            if (_completed != value)
            {
                _completed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Completed)));
            }
        }
    }

    public string Comments {
        get { return _comments; }
        set {
            if (_comments != value)
            {
                _comments = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Comments)));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
}
