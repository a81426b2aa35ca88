/*
 * Declares three search query shapes, for accounts, machines and transfer jobs, each adding
 * optional filter values to the paging fields it inherits from PagingRequest; every value is set
 * only at initialization.
 */
namespace TalbeMex.Core;

// Query objects the admin endpoints filter by.

public sealed class AccountSearchQuery : PagingRequest
{
	public string? Keyword { get; init; }

	public bool? IsPrime { get; init; }

	public bool? IsPaid { get; init; }
}

public sealed class MachineSearchQuery : PagingRequest
{
	public string? Keyword { get; init; }

	/// <summary>
	/// Unlike the other filters this one is not nullable, and its unset value is -1.
	/// </summary>
	public int PartnerId { get; init; } = -1;

	public string? PackageId { get; init; }

	public string? UserName { get; init; }

	public MachineStatus? Status { get; init; }

	public bool? Pooled { get; init; }

	public bool? FixedRental { get; init; }

	public bool? Initialized { get; init; }
}

public sealed class TransferJobSearchQuery : PagingRequest
{
	public int? JobTypeId { get; init; }

	public int? MachineId { get; init; }

	public int? CommandId { get; init; }

	public TransferJobStatus? Status { get; init; }
}
