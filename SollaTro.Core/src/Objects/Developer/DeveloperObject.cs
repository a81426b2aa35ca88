/*
 * Two response shapes share ErrorCode, Result, Error and Message and differ only in Data: a string
 * list for AddressRestrictionObject and a UserApiTokenEntity for DeveloperObject.
 */
using SollaTro.Core.Entity.Developer;

namespace SollaTro.Core.Objects.Developer;

public class AddressRestrictionObject {

	public int ErrorCode {
		get; set;
	}

	public int Result {
		get; set;
	}

	public string? Error {
		get; set;
	}

	public string? Message {
		get; set;
	}

	public List<string>? Data {
		get; set;
	}
}

public class DeveloperObject {
	public int ErrorCode {
		get; set;
	}

	public int Result {
		get; set;
	}

	public string? Error {
		get; set;
	}

	public string? Message {
		get; set;
	}

	public UserApiTokenEntity? Data {
		get; set;
	}
}
