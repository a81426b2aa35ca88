/*
 * Reads booleans leniently: nonzero numbers are true, and strings are true only when bool.TryParse
 * accepts them as true. Objects use Enabled, then enabled, then Data, and any other token is
 * false. Writing emits a plain bool.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollaTro.Core.Http;

public sealed class FlexibleBoolConverter : JsonConverter<bool> {
	public override bool ReadJson(JsonReader reader, Type objectType, bool existingValue, bool hasExistingValue, JsonSerializer serializer) {
		var token = JToken.Load(reader);

		return token.Type switch {
			JTokenType.Boolean => token.Value<bool>(),
			JTokenType.Integer => token.Value<int>() != 0,
			JTokenType.Float => token.Value<double>() != 0,
			JTokenType.String => bool.TryParse(token.ToString(), out var parsed) && parsed,
			JTokenType.Object => token.Value<bool?>("Enabled")
				?? token.Value<bool?>("enabled")
				?? token.Value<bool?>("Data") == true,
			_ => false
		};
	}

	public override void WriteJson(JsonWriter writer, bool value, JsonSerializer serializer) {
		writer.WriteValue(value);
	}
}
