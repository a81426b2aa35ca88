using CommunityToolkit.Mvvm.Messaging;
using SollaTro.Core.Entity.Application;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Enums.Rental;

namespace SollaTro.App.Messaging;

/// <summary>
/// Phát khi user đăng xuất (hoặc CurrentUser về null). Mọi ViewModel cần clear
/// data giữ ở UI cục bộ subscribe để reset state cũ ngay lập tức — nếu không, UC
/// đang Visible vẫn hiển thị data stale của user cũ.
/// </summary>
public sealed record SignOutRequestedMessage(bool SkipConfirm = false, bool CloseApplication = false, bool skipItemSaveFailureDialog = false);

/// <summary>
/// Toast nhẹ ở bottom-right, tự đóng sau vài giây. Dùng cho info / success —
/// không yêu cầu user xác nhận.
/// </summary>
public sealed record NotificationMessage(string Message, NotificationLevel Level);

/// <summary>Phát khi tiến trình tải image máy thuê thay đổi.</summary>
public sealed record MachineImageProgressMessage(
	int MachineId,
	MachineStatus Status,
	bool Online,
	int LoadingProgress,
	bool Transferring,
	DateTimeOffset At);

/// <summary>
/// Danh sách trạng thái server thay đổi → MachineList show/hide banner.
/// </summary>
public sealed record MachineServerAvailabilityChangedMessage(
	IReadOnlyList<EventServerStatusEntity> Servers);

/// <summary>
/// Máy thuê hiện tại chuyển trạng thái Running ↔ other.
/// </summary>
public sealed record MachineRunningChangedMessage(bool HasRunning);

/// <summary>
/// Phát khi gói dịch vụ của máy thuê thay đổi (upgrade/topup).
/// </summary>
public sealed record MachinePackageChangedMessage(long MachineId, ServicePackageViewEntity? Package);

/// <summary>
/// Phát khi danh sách máy thuê thay đổi — các VM đang hiển thị soft refresh ngay.
/// </summary>
public sealed record MachineListChangedMessage;

/// <summary>
/// Phát khi gói của máy thuê đã đầy, kèm Id máy liên quan.
/// </summary>
public sealed record MachinePackageFullMessage(int MachineId);

/// <summary>
/// Phát khi mốc OutputReady mới được publish. Giá trị mới nhất được lưu static
/// trước rồi mới Send, để subscriber đăng ký sau vẫn đọc được.
/// </summary>
public sealed record OutputReadyUntilMessage(DateTime? Until)
{
	/// <summary>
	/// Only Publish writes this. It reads null both before any publish and after null is published,
	/// so the two cases cannot be told apart.
	/// </summary>
	public static DateTime? Latest { get; private set; }
	public static void Publish(DateTime? until)
	{
		// Assign before sending, so a handler that reads Latest while Send is running sees this
		// value rather than the previous one.
		Latest = until;
		// Handlers run only for recipients registered at this moment. A message sent straight
		// through the messenger, bypassing Publish, leaves Latest unchanged.
		WeakReferenceMessenger.Default.Send(new OutputReadyUntilMessage(until));
	}
}

/// <summary>
/// Phát khi tiến trình transfer image (nén/giải nén, upload/download) thay đổi.
/// </summary>
public sealed record TransferWithImageProgressMessage(EventTransferWithImageObject Progress);

/// <summary>
/// Số dư của user thay đổi.
/// </summary>
public sealed record UserBalanceChangedMessage;
