/*
 * Checks that System.Text.Json, with default options, reads sample device replies into the model
 * classes. DeviceReady is read the way BoolOrIntConverter reads flags: an absent property stays
 * null and a string is rejected. Absent nested objects either get defaults or stay null, depending
 * on the model.
 */
using System.Linq;
using System.Text.Json;
using TeldeTra.Models;
using Xunit;

namespace TeldeTra.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Each row pairs a reply body with the expected DeviceReady value. A number counts as true
        /// unless it is 0. With "{}" the property is never read, so it keeps its null default.
        /// </summary>
        [Theory]
        [InlineData("{\"DeviceReady\":true}", true)]
        [InlineData("{\"DeviceReady\":1}", true)]
        [InlineData("{\"DeviceReady\":0}", false)]
        [InlineData("{}", null)]
        public void DeviceReady_ReadsBooleanOrNumber(string json, bool? expected)
        {
            Assert.Equal(expected, JsonSerializer.Deserialize<DeviceSpecific>(json)!.DeviceReady);
        }

        [Fact]
        public void DeviceReady_RejectsString()
        {
            // A JSON string is neither a boolean nor a number, so deserialization throws
            // JsonException rather than giving null or false.
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<DeviceSpecific>("{\"DeviceReady\":\"yes\"}"));
        }

        [Fact]
        public void DeviceReplies_ReadIntoModels()
        {
            // Default options match property names case-sensitively, so these PascalCase names
            // must equal the model property names exactly.
            var info = JsonSerializer.Deserialize<DeviceInformation>("{\"Model\":\"DM-NVX-360\",\"SerialNumber\":\"X1\"}")!;
            Assert.Equal("DM-NVX-360 X1", $"{info.Model} {info.SerialNumber}");

            var capabilities = JsonSerializer.Deserialize<DeviceCapabilities>("{\"IsLogFileUploadSupported\":true}")!;
            Assert.True(capabilities.IsLogFileUploadSupported);
            // PortConfig is absent from this reply, yet it can be read without a null check, so
            // DeviceCapabilities supplies a default PortConfig whose counts are 0.
            Assert.Equal(0, capabilities.PortConfig.NumberOfHdmiInputs);
            capabilities = JsonSerializer.Deserialize<DeviceCapabilities>("{\"PortConfig\":{\"NumberOfDmInputs\":-1,\"NumberOfHdmiOutputs\":1}}")!;
            // Negative counts such as -1 are kept as sent, not clamped.
            Assert.Equal(-1, capabilities.PortConfig.NumberOfDmInputs);
            Assert.Equal(1, capabilities.PortConfig.NumberOfHdmiOutputs);

            var edids = JsonSerializer.Deserialize<EdidManagement>("{\"CustomEdidList\":{\"1\":{\"Name\":\"Mine\",\"AppliedPortsMask\":3}}}")!;
            // Unlike PortConfig, the EDID lists that are absent stay null. CustomEdidList is a
            // dictionary keyed by the string "1".
            Assert.Null(edids.CopyEdidList);
            Assert.Null(edids.SystemEdidList);
            // The 3u literal matches an unsigned AppliedPortsMask.
            Assert.Equal(3u, edids.CustomEdidList!["1"].AppliedPortsMask);

            var global = JsonSerializer.Deserialize<GlobalConfig>("{\"GlobalEdid\":\"DEFAULT\",\"GlobalEdidType\":\"System\"}")!;
            Assert.Equal("DEFAULT System", $"{global.GlobalEdid} {global.GlobalEdidType}");

            var input = JsonSerializer.Deserialize<Input>("{\"EndpointExists\":true,\"Ports\":[{\"IsSyncDetected\":true,"
                + "\"HorizontalResolution\":1920,\"Edid\":{\"CurrentEdid\":\"DEFAULT\",\"EdidList\":[{\"Name\":\"DEFAULT\",\"Type\":\"System\"}]}}]}")!;
            var inputPort = input.Ports.Single();
            Assert.True(input.EndpointExists && inputPort.IsSyncDetected);
            Assert.Equal(1920, inputPort.HorizontalResolution);
            // Looks up the list entry whose Name equals CurrentEdid ("DEFAULT") and checks that
            // its Type is "System".
            Assert.Equal("System", inputPort.Edid.EdidList.Single(e => e.Name == inputPort.Edid.CurrentEdid).Type);

            var output = JsonSerializer.Deserialize<Output>("{\"Ports\":[{\"IsSinkConnected\":true,\"DownstreamEdid\":{\"NameString\":\"TV\"}}]}")!;
            Assert.True(output.Ports.Single().IsSinkConnected);
            Assert.Equal("TV", output.Ports.Single().DownstreamEdid.NameString);
        }
    }
}
