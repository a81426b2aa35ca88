using TalbeMex.Core;

namespace SollaTro.Core.Realtime;

/// <summary>硬盘同步进度（公共订阅 talbemex.sync.progress 或用户 transfer 订阅中的 DiskSyncProgressMessage）。</summary>
public sealed record DesktopDiskSyncProgressEvent(DiskSyncProgressMessage Progress) : DesktopRealtimeEvent;
