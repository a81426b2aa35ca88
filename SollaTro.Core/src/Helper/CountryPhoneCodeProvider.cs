/*
 * Loads the country dial-code list from a JSON resource embedded in the assembly, deserialising it
 * on the first call and handing back the same cached list instance afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace SollaTro.Core.Helper;

public sealed class PhoneCountry
{
	[JsonProperty("name")]
	public string Name { get; set; } = string.Empty;

	[JsonProperty("dial_code")]
	public string DialCode { get; set; } = string.Empty;

	[JsonProperty("code")]
	public string Code { get; set; } = string.Empty;
}

public static class CountryPhoneCodeProvider
{
	private static List<PhoneCountry>? _cache;

	/// <summary>
	/// Country list with dial codes, read once from embedded JSON.
	/// </summary>
	public static List<PhoneCountry> GetCountries()
	{
		if (_cache != null)
			return _cache;

		var assembly = typeof(CountryPhoneCodeProvider).Assembly;
		// A missing resource throws and leaves the cache empty, so the next call tries again.
		using var stream = assembly.GetManifestResourceStream(
			"SollaTro.Core.Helper.CountryPhoneCodes.json")
		                   ?? throw new FileNotFoundException(
			                   "Embedded resource CountryPhoneCodes.json not found.");

		using var reader = new StreamReader(stream);
		var json = reader.ReadToEnd();
		// JSON that deserialises to null becomes an empty list, which is cached like a real one.
		_cache = JsonConvert.DeserializeObject<List<PhoneCountry>>(json)
		         ?? new List<PhoneCountry>();
		return _cache;
	}
}
