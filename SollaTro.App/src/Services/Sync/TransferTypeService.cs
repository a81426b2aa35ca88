using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.Services.Session;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.App.Services.Sync;

/// <summary>Where render outputs upload to, for one session. Never persisted.</summary>
public interface ITransferTypeService
{
    /// <summary>User choice this session; <see cref="EnumTransferTypeMode.Auto"/> means
    /// "defer to the server's assignment".</summary>
    EnumTransferTypeMode Mode { get; set; }

    /// <summary>What the engine actually uploads to right now.</summary>
    EnumTranferServerType Effective { get; }
}

public sealed partial class TransferTypeService : ObservableObject, ITransferTypeService
{
    public const EnumTransferTypeMode DefaultMode = EnumTransferTypeMode.Auto;

    private readonly ISessionService _session;

    /// <summary>
    /// Changing Mode also raises PropertyChanged for Effective, so bindings to it refresh.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Effective))]
    private EnumTransferTypeMode _mode = DefaultMode;

    public TransferTypeService(ISessionService session) => _session = session;

    /// <summary>
    /// S3 and Sftp force that target; Auto, or any other value, defers to the session's
    /// assigned type, read on each access.
    /// </summary>
    public EnumTranferServerType Effective => Mode switch
    {
        EnumTransferTypeMode.S3 => EnumTranferServerType.S3,
        EnumTransferTypeMode.Sftp => EnumTranferServerType.Sftp,
        _ => _session.TransferType,
    };
}
