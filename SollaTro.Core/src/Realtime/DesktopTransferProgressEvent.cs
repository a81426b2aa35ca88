using SollaTro.Core.Entity.Application;

namespace SollaTro.Core.Realtime;

/// <summary>上传/下载进度（TalbeMex 流中的 <see cref="EventTransferWithImageObject"/>）。</summary>
public sealed record DesktopTransferProgressEvent(EventTransferWithImageObject Progress) : DesktopRealtimeEvent;
