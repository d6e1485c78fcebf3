using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TeldeTra.Models
{
    /// <summary>
    /// Reads a flag that the device sends either as a JSON boolean or as a number: 0 is false,
    /// any other number true. Writes it back as a JSON boolean.
    /// </summary>
    public class BoolOrIntConverter : JsonConverter<bool?>
    {
        public override bool? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.Number:
                    return reader.GetDouble() != 0;
                default:
                    throw new JsonException($"Expected a boolean or a number, got {reader.TokenType}");
            }
        }

        public override void Write(Utf8JsonWriter writer, bool? value, JsonSerializerOptions options)
        {
            if (value.HasValue)
                writer.WriteBooleanValue(value.Value);
            else
                writer.WriteNullValue();
        }
    }
}
