/*
 * Maps a task status to the text, colors and border width used to display it. Setting Status runs
 * ProcessStatus, which assigns the text, foreground, background and Running. Running in turn sets
 * BorderThickness to 0 while running and to 2 otherwise. Each derived property raises its own
 * notification before Status raises its own, so listeners to Status already see the new values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.Core.Dto.Content.Tasks;

public class TasksStatusDto : ObservableObject
{
    /// <summary>
    /// These defaults match what ProcessStatus assigns for INIT: "Nothing", white,
    /// SecondColorBrush, not running and border 2.
    /// </summary>
    private string _number = "-";
    private string _statusText = "Nothing";
    /// <summary>
    /// The foreground is the same white hex value in every branch below; only the text, background
    /// and Running vary.
    /// </summary>
    private string _statusForeground = "#ffffff";
    private string _statusBackground = "SecondColorBrush";
    private double _borderThickness = 2;
    private TasksStatusEnum _status;
    public string Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChanged(nameof(Number));
        }
    }

    public string StatusText
    {
        get => _statusText;
        set
        {
            _statusText = value;
            OnPropertyChanged(nameof(StatusText));
        }
    }

    public string StatusForeground
    {
        get => _statusForeground;
        set
        {
            _statusForeground = value;
            OnPropertyChanged(nameof(StatusForeground));
        }
    }

    public string StatusBackground
    {
        get => _statusBackground;
        set
        {
            _statusBackground = value;
            OnPropertyChanged(nameof(StatusBackground));
        }
    }

    public double BorderThickness
    {
        get => _borderThickness;
        set
        {
            _borderThickness = value;
            OnPropertyChanged(nameof(BorderThickness));
        }
    }

    public TasksStatusEnum Status
    {
        get => _status;
        set
        {
            _status = value;
            ProcessStatus(value);
            OnPropertyChanged(nameof(Status));
        }
    }

    /// <summary>
    /// Running can also be set on its own, which changes the border without touching the status
    /// text or colors.
    /// </summary>
    private bool _running = false;

    public bool Running
    {
        get => _running;
        set
        {
            _running = value;
            ProcessRunning(value);
            OnPropertyChanged(nameof(Running));
        }
    }

    /// <summary>
    /// A status that is not listed leaves all display values unchanged. ANALYZING, RUNNING and
    /// RUNNING_WITH_ERROR all show "Running" on GreenBrush with border 0. WAITING and RETRYING keep
    /// SecondColorBrush but still count as running.
    /// </summary>
    private void ProcessStatus(TasksStatusEnum status)
    {
        switch (status)
        {
            case TasksStatusEnum.INIT:
                StatusText = "Nothing";
                StatusForeground = "#ffffff";
                StatusBackground = "SecondColorBrush";
                Running = false;
                break;
            case TasksStatusEnum.WAITING:
                StatusText = "Waiting";
                StatusForeground = "#ffffff";
                StatusBackground = "SecondColorBrush";
                Running = true;
                break;
            case TasksStatusEnum.ANALYZING:
                StatusText = "Running";
                StatusForeground = "#ffffff";
                StatusBackground = "GreenBrush";
                Running = true;
                break;
            case TasksStatusEnum.RETRYING:
                StatusText = "Retrying";
                StatusForeground = "#ffffff";
                StatusBackground = "SecondColorBrush";
                Running = true;
                break;
            case TasksStatusEnum.RUNNING:
                StatusText = "Running";
                StatusForeground = "#ffffff";
                StatusBackground = "GreenBrush";
                Running = true;
                break;
            case TasksStatusEnum.RUNNING_WITH_ERROR:
                StatusText = "Running";
                StatusForeground = "#ffffff";
                StatusBackground = "GreenBrush";
                Running = true;
                break;
            // STOPED, FAILED and COMPLETED set Running to false, so the border returns to 2; apart
            // from the text, only the background (Orange, Red, Green) tells them apart.
            case TasksStatusEnum.STOPED:
                StatusText = "Stoped";
                StatusForeground = "#ffffff";
                StatusBackground = "OrangeBrush";
                Running = false;
                break;
            
            case TasksStatusEnum.FAILED:
                StatusText = "Failed";
                StatusForeground = "#ffffff";
                StatusBackground = "RedBrush";
                Running = false;
                break;
            
                case TasksStatusEnum.COMPLETED:
                StatusText = "Completed";
                StatusForeground = "#ffffff";
                StatusBackground = "GreenBrush";
                Running = false;
                break;
        }
    }

    /// <summary>
    /// Example: Status RUNNING sets Running to true, giving BorderThickness 0; COMPLETED then sets
    /// it to false, which restores 2.
    /// </summary>
    private void ProcessRunning(bool value)
    {
        if(value)
        {
            BorderThickness = 0;
            return;
        }
        
        BorderThickness = 2;
    }
}
