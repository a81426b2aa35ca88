using TalbeMex.Core;

namespace SollaTro.Core.Realtime;

/// <summary>公共或面向当前用户的轮播更新（desktop.broadcast.banner / 用户 banner 主题）。</summary>
public sealed record DesktopBannerUpdatedEvent : DesktopRealtimeEvent;
