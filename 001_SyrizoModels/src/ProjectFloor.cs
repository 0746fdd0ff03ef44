/*
 * Holds one floor's settings within a project and raises ProjectFloorChanged whenever a setter
 * stores a different value, while assigning an equal value raises nothing. Changing FloorType also
 * assigns FloorBoxType, which can raise a second event.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Syrizo.Models { 
public class ProjectFloor 
{
    [Key]
    public int ID { get; set; }
    public virtual Project Project { get; set; }
    public virtual Floor Floor { get; set; }

    /// <summary>
    /// Raised with empty EventArgs, so a handler learns that something changed but not which
    /// property.
    /// </summary>
    public event EventHandler<EventArgs> ProjectFloorChanged;

    private FloorType _floorType;
    public FloorType FloorType {
        get { return _floorType; }
        set {
            if (_floorType != value) {
                _floorType = value;
                // This assignment goes through the FloorBoxType setter, so it raises its own event
                // only if the box type really changes, and that event comes before the FloorType
                // one.
                if (value == FloorType.FbOut)
                    FloorBoxType = FloorBoxType.FloorBoxType4;
                else
                    FloorBoxType = FloorBoxType.FloorBoxType4;
                ProjectFloorChanged?.Invoke(this, new EventArgs());
            }
        }
    }

    private string _comments;
    public string Comments {
        get { return _comments; }
        set {
            // String inequality compares by value, so going from null to an empty string still
            // counts as a change.
            if (_comments != value) {
                _comments = value;
                ProjectFloorChanged?.Invoke(this, new EventArgs());
            }
        }
    }

    private FloorBoxType _floorBoxType;
    public FloorBoxType FloorBoxType {
        get { return _floorBoxType; }
        set {
            if (_floorBoxType != value) {
                _floorBoxType = value;
                ProjectFloorChanged?.Invoke(this, new EventArgs());
            }
        }
    }

    private int _appartmentCount;
    public int AppartmentCount {
        get { return _appartmentCount; }
        set {
            if (_appartmentCount != value) {
                _appartmentCount = value;
                ProjectFloorChanged?.Invoke(this, new EventArgs());
            }
        }
    }

    private int _storesCount;
    public int StoresCount {
        get { return _storesCount; }
        set {
            if (_storesCount != value) {
                _storesCount = value;
                ProjectFloorChanged?.Invoke(this, new EventArgs());
            }
        }
    }

    public ProjectFloor()
    {
        // No handler can be subscribed yet, so setting the box type here raises nothing.
        FloorBoxType = FloorBoxType.FloorBoxType4;
    }
}
}
