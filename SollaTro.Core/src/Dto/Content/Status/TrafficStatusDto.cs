/*
 * Keeps transfer progress figures and their display strings. Size is formatted first, and the last
 * two characters of its label are parsed as a UnitTypeEnum. Transferred then reuses that unit, so
 * both figures share one unit, which means Size needs to be set before Transferred. Speeds are
 * formatted on every set. Only the formatted strings and Percent raise change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Helper.Enum;
using SollaTro.Core.Helper.Unit;

namespace SollaTro.Core.Dto.Content.Status;

public class TrafficStatusDto : ObservableObject
{
    public TrafficStatusDto()
    {
        Transferred = 0;
        Size = 0;
        SpeedUpload = 0;
        SpeedDownload = 0;
        Percent = 0;
    }
    private double _percent;
    public long _transferred;
    public string _transferredHumanReadable;
    public long _size;
    public string _sizeHumanReadable;
    public long _speedUpload;
    public string _speedUploadHumanReadable;
    public long _speedDownload;
    public string _speedDownloadHumanReadable;
    /// <summary>
    /// Written only by ProcessSizeHumanReadable; it holds the enum's default value until a Size is
    /// assigned.
    /// </summary>
    private UnitTypeEnum _unitType { get; set; }
    public long Transferred
    {
        get => _transferred;
        set
        {
            _transferred = value;
            ProcessTransferredHumanReadable(value);
        }
    }

    public long Size
    {
        get => _size;
        set
        {
            _size = value;
            ProcessSizeHumanReadable(value);
        }
    }

    public long SpeedUpload
    {
        get => _speedUpload;
        set
        {
            _speedUpload = value;
            SpeedUploadHumanReadable = ConvertSpeedToHumanReadable.Convert(value);
        }
    }

    public long SpeedDownload
    {
        get => _speedDownload;
        set
        {
            _speedDownload = value;
            SpeedDownloadHumanReadable = ConvertSpeedToHumanReadable.Convert(value);
        }
    }

    public double Percent
    {
        get => _percent;
        set
        {
            _percent = value;
            OnPropertyChanged(nameof(Percent));
        }
    }
    
    public string TransferredHumanReadable
    {
        get => _transferredHumanReadable;
        set
        {
            _transferredHumanReadable = value;
            OnPropertyChanged(nameof(TransferredHumanReadable));
        }
    }

    public string SizeHumanReadable
    {
        get => _sizeHumanReadable;
        set
        {
            _sizeHumanReadable = value;
            OnPropertyChanged(nameof(SizeHumanReadable));
        }
    }

    public string SpeedUploadHumanReadable
    {
        get => _speedUploadHumanReadable;
        set
        {
            _speedUploadHumanReadable = value;
            OnPropertyChanged(nameof(SpeedUploadHumanReadable));
        }
    }

    public string SpeedDownloadHumanReadable
    {
        get => _speedDownloadHumanReadable;
        set
        {
            _speedDownloadHumanReadable = value;
            OnPropertyChanged(nameof(SpeedDownloadHumanReadable));
        }
    }

    private void ProcessSizeHumanReadable(long value)
    {
        var sizeHumanReadable = ConvertByteToHumanReadable.Convert(value);
        // When the label ends in a suffix such as "MB" that names a UnitTypeEnum member, that
        // member is chosen; if parsing fails, TryParse yields the enum's default value, and that
        // value is stored instead.
        Enum.TryParse(sizeHumanReadable.Substring(sizeHumanReadable.Length - 2), out UnitTypeEnum unitTypeEnum);
        _unitType = unitTypeEnum;
        SizeHumanReadable = sizeHumanReadable;
    }

    private void ProcessTransferredHumanReadable(long value)
    {
        // Zero is shown as a bare "0" with no unit and skips the unit conversion.
        if (value == 0)
        {
            TransferredHumanReadable = "0";
            return;
        }

        // Formatted in the unit taken from the most recent Size, so a Transferred value set before
        // Size uses the previous or default unit.
        var transferredHumanReadable = ConvertTo.ConvertByteTo(_unitType, value);
        TransferredHumanReadable = transferredHumanReadable;
    }
}
