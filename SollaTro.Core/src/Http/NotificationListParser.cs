/*
 * Turns a notification envelope into items, a total and an unseen count. It accepts Data or data,
 * either as an array or as an object that wraps one. If the first item lacks NotificationId but
 * has notificationId or title, the array is first passed through V2DesktopPayloadMapper. Blank or
 * unparseable input gives an empty result.
 */
using SollaTro.Core.Dto.Rental;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollaTro.Core.Http;

/// <summary>Разбор списка уведомлений V1 и V2 desktop (camelCase и плоский Data).</summary>
public readonly record struct NotificationListParseResult(
	IReadOnlyList<NotificationDto> Items,
	int Total,
	int UnseenCount);

public static class NotificationListParser {
	private static readonly JsonSerializerSettings SerializerSettings = new() {
		MissingMemberHandling = MissingMemberHandling.Ignore,
		Error = (_, ev) => {
			// Marking errors handled lets deserialization continue past a bad member instead of
			// throwing.
			ev.ErrorContext.Handled = true;
		}
	};

	public static NotificationListParseResult Parse(string? envelopeJson) {
		if (string.IsNullOrWhiteSpace(envelopeJson)) {
			return new([], 0, 0);
		}

		try {
			var root = JToken.Parse(envelopeJson);
			var data = root["Data"] ?? root["data"];
			var array = AsArray(data);

			if (array is not null && array.Count > 0 && NeedsMap(array[0] as JObject)) {
				var mapped = V2DesktopPayloadMapper.Map(array);
				data = mapped ?? data;
				// The mapped result may be an array or an object with Data; if it is neither, the
				// original array is kept.
				array = AsArray(mapped) ?? (mapped as JObject)?["Data"] as JArray ?? array;
			}

			var items = array?.ToObject<List<NotificationDto>>(JsonSerializer.Create(SerializerSettings))
				?? [];

			// A missing or non-positive OutRowsNumber falls back to the item count.
			var total = (data as JObject)?["PagingItem"]?["OutRowsNumber"] is { } outRows
				? outRows.Value<int>()
				: 0;

			if (total <= 0) {
				total = items.Count;
			}

			var unseenToken = (data as JObject)?["UnseenCount"];
			// A non-integer UnseenCount is ignored, and items with Seen false are counted instead.
			var unseen = unseenToken is not null && unseenToken.Type == JTokenType.Integer
				? unseenToken.Value<int>()
				: items.Count(item => !item.Seen);

			return new(items, total, unseen);
		} catch (JsonException) {
			return new([], 0, 0);
		}
	}

	private static JArray? AsArray(JToken? token) {
		return token as JArray
			?? (token as JObject)?["Data"] as JArray
			?? (token as JObject)?["data"] as JArray;
	}

	private static bool NeedsMap(JObject? first) {
		return first is not null
			&& first["NotificationId"] is null
			&& (first["notificationId"] is not null || first["title"] is not null);
	}
}
