/*
 * Reads a JSON envelope whose Data is either a bare array or an object holding its own Data array
 * and PagingItem. Blank or invalid JSON, or any other Data shape, returns false with empty
 * results.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollaTro.Core.Http;

public static class DesktopPagedPayload {
	public static bool TryRead<T>(string? json, out List<T> items, out int total) {
		items = [];
		total = 0;

		if (string.IsNullOrWhiteSpace(json))
			return false;

		try {
			var root = JObject.Parse(json);
			var data = root["Data"];

			if (data is JArray array) {
				items = array.ToObject<List<T>>() ?? [];
				total = items.Count;
				return true;
			}

			if (data is JObject inner) {
				items = inner["Data"] is JArray innerData
					? innerData.ToObject<List<T>>() ?? []
					: [];

				var paging = inner["PagingItem"];
				// When OutRowsNumber is absent, the total falls back to the item count.
				total = paging?["OutRowsNumber"]?.Value<int?>() ?? items.Count;
				return true;
			}
		} catch (JsonException) {
			return false;
		}

		return false;
	}
}
