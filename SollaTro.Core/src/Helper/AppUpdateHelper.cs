/*
 * Resolves the release feed address, preferring a non-blank UPDATE_FEED_URL environment value,
 * then downloads and parses it into version entries, returning null on any failure.
 */
using SollaTro.Core.Entity.Application;
using Newtonsoft.Json;

namespace SollaTro.Core.Helper;

public static class AppUpdateHelper
{
	/// <summary>
	/// The release feed. An explicit UPDATE_FEED_URL value overrides it, as APPDESKTOP_API does the API.
	/// </summary>
	public static string UpdateJsonUrl =>
		Environment.GetEnvironmentVariable("UPDATE_FEED_URL") is { } url && !string.IsNullOrWhiteSpace(url)
			? url.Trim()
			: "https://updates.example/desktop/release_notes.json";

	/// <summary>
	/// Resolution replaces the feed's last path segment: a feed ending /desktop/release_notes.json
	/// with "a.zip" yields /desktop/a.zip.
	/// </summary>
	public static string GetFeedSiblingUrl(string fileName) =>
		new Uri(new Uri(UpdateJsonUrl), fileName).ToString();

	public static async Task<List<VersionInformation>?> FetchVersionsAsync()
	{
		try
		{
			using var client = new HttpClient();
			var json = await client.GetStringAsync(UpdateJsonUrl);
			return JsonConvert.DeserializeObject<List<VersionInformation>>(json);
		}
		catch
		{
			return null;
		}
	}
}
