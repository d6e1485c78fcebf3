/*
 * Plain data classes that System.Text.Json maps to and from a device's JSON payloads: action
 * results, capabilities, identity, device-specific settings, EDID data and input/output port
 * status. Nearly every property carries an explicit JsonPropertyName equal to its C# name, so a C#
 * rename does not change the wire name as long as the attribute stays. Objects nest downward:
 * DeviceCapabilities holds a PortConfig, Input and Output hold port lists, InputPort holds an
 * EdidInfo, and OutputPort holds a DownstreamEdid. Most members start as empty strings, lists or
 * objects, while the EdidManagement family and several DeviceSpecific flags are nullable. The only
 * computed member is ActionResult.IsSuccess.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TeldeTra.Models
{
    
    /// <summary>
    /// Path, Property and StatusInfo are plain strings copied from the payload, and StatusId holds
    /// the numeric outcome that IsSuccess interprets.
    /// </summary>
    public class ActionResult
    {
        [JsonPropertyName("Path")]
        public string Path { get; set; } = string.Empty;
        [JsonPropertyName("Property")]
        public string Property { get; set; } = string.Empty;

        [JsonPropertyName("StatusId")]     
        public int StatusId { get; set; }

        /// <summary>
        /// Derived only from StatusId and marked JsonIgnore, so it is neither written nor read. A
        /// StatusId of 0 or 5 gives true and -1 gives false. A payload without StatusId leaves the
        /// int at 0, so it counts as success.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccess => StatusId >= 0;

        [JsonPropertyName("StatusInfo")]
        public string StatusInfo { get; set; } = string.Empty;
    }

    /// <summary>
    /// Feature flags and their matching counts are independent fields, and nothing here keeps them
    /// consistent, for example a true flag with a zero count.
    /// </summary>
    public class DeviceCapabilities
    {
        [JsonPropertyName("IsConfigFileUploadSupported")]
        public bool IsConfigFileUploadSupported { get; set; }

        [JsonPropertyName("IsLogFileUploadSupported")]
        public bool IsLogFileUploadSupported { get; set; }

        [JsonPropertyName("IsAncillaryDeviceFeatureSupported")]
        public bool IsAncillaryDeviceFeatureSupported { get; set; }

        /// <summary>
        /// As a ushort the count ranges from 0 to 65535. A negative or larger JSON number makes
        /// deserialization fail rather than being clamped.
        /// </summary>
        [JsonPropertyName("AncillaryDevicesSupportedCount")]
        public ushort AncillaryDevicesSupportedCount { get; set; }

        [JsonPropertyName("IsDeviceMonitoringSupported")]
        public bool IsDeviceMonitoringSupported { get; set; }

        [JsonPropertyName("MonitoringDevicesSupportedCount")]
        public ushort MonitoringDevicesSupportedCount { get; set; }

        [JsonPropertyName("IsFeatureEnablementSupported")]
        public bool IsFeatureEnablementSupported { get; set; }

        /// <summary>
        /// Starts as an empty PortConfig, so readers get zero counts instead of null when the
        /// payload omits this object.
        /// </summary>
        [JsonPropertyName("PortConfig")]
        public PortConfig PortConfig { get; set; } = new PortConfig();

        /// <summary>
        /// The C# name uses Ccd casing while the JSON name keeps CCD, and only this attribute ties
        /// the two together.
        /// </summary>
        [JsonPropertyName("CCDFrameworkVersionSupported")]
        public string CcdFrameworkVersionSupported { get; set; } = string.Empty;

        [JsonPropertyName("Version")]
        public string Version { get; set; } = string.Empty;
    }

    public class PortConfig
    {
        /// <summary>
        /// Unlike its ushort siblings this count is a short, so it alone accepts negative JSON
        /// values in the range -32768 to 32767.
        /// </summary>
        [JsonPropertyName("NumberOfDmInputs")]
        public short NumberOfDmInputs { get; set; }

        [JsonPropertyName("NumberOfDmOutputs")]
        public ushort NumberOfDmOutputs { get; set; }

        [JsonPropertyName("NumberOfEthernetAdapters")]
        public ushort NumberOfEthernetAdapters { get; set; }

        [JsonPropertyName("NumberOfHdmiInputs")]
        public ushort NumberOfHdmiInputs { get; set; }

        [JsonPropertyName("NumberOfHdmiOutputs")]
        public ushort NumberOfHdmiOutputs { get; set; }

        [JsonPropertyName("NumberOfUsbCInputs")]
        public ushort NumberOfUsbCInputs { get; set; }

        [JsonPropertyName("NumberOfUsbDevicePorts")]
        public ushort NumberOfUsbDevicePorts { get; set; }

        [JsonPropertyName("NumberOfUsbHostPorts")]
        public ushort NumberOfUsbHostPorts { get; set; }
    }

    /// <summary>
    /// Identity and build details are all stored as strings exactly as received. Nothing here
    /// parses versions, dates or MAC addresses, so consumers must check formats themselves.
    /// </summary>
    public class DeviceInformation
    {
        [JsonPropertyName("Model")]
        public string Model { get; set; } = string.Empty;

        [JsonPropertyName("ModelSubType")]
        public string ModelSubType { get; set; } = string.Empty;

        [JsonPropertyName("Category")]
        public string Category { get; set; } = string.Empty;

        [JsonPropertyName("Manufacturer")]
        public string Manufacturer { get; set; } = string.Empty;

        [JsonPropertyName("ModelId")]
        public string ModelId { get; set; } = string.Empty;

        [JsonPropertyName("DeviceId")]
        public string DeviceId { get; set; } = string.Empty;

        [JsonPropertyName("DeviceCertId")]
        public string DeviceCertId { get; set; } = string.Empty;

        [JsonPropertyName("SerialNumber")]
        public string SerialNumber { get; set; } = string.Empty;

        [JsonPropertyName("Name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("DeviceVersion")]
        public string DeviceVersion { get; set; } = string.Empty;

        [JsonPropertyName("PufVersion")]
        public string PufVersion { get; set; } = string.Empty;

        /// <summary>
        /// Held as a string rather than a DateTime, so any date text the device sends deserializes
        /// without error.
        /// </summary>
        [JsonPropertyName("BuildDate")]
        public string BuildDate { get; set; } = string.Empty;

        [JsonPropertyName("DeviceKey")]
        public string DeviceKey { get; set; } = string.Empty;

        [JsonPropertyName("MacAddress")]
        public string MacAddress { get; set; } = string.Empty;

        [JsonPropertyName("RebootReason")]
        public string RebootReason { get; set; } = string.Empty;

        [JsonPropertyName("Version")]
        public string Version { get; set; } = string.Empty;
    }

    /// <summary>
    /// The nullable flags let a consumer tell a field the payload left out (null) from an explicit
    /// false.
    /// </summary>
    public class DeviceSpecific
    {
        [JsonPropertyName("LedsEnabled")]
        public bool? LedsEnabled { get; set; }

        /// <summary>
        /// Reads through BoolOrIntConverter instead of the default bool handling. Under the default
        /// handling, a JSON number here would fail to deserialize into bool?.
        /// </summary>
        [JsonPropertyName("DeviceReady")]
        [JsonConverter(typeof(BoolOrIntConverter))]
        public bool? DeviceReady { get; set; }

        [JsonPropertyName("AutoInitiationMode")]
        public bool? AutoInitiationMode { get; set; }

        [JsonPropertyName("IsFrontPanelLockoutEnabled")]
        public bool? IsFrontPanelLockoutEnabled { get; set; }

        [JsonPropertyName("DeviceMode")]
        public string DeviceMode { get; set; } = string.Empty;

        [JsonPropertyName("AudioMode")]
        public string AudioMode { get; set; } = string.Empty;

        [JsonPropertyName("AudioSource")]
        public string AudioSource { get; set; } = string.Empty;

        [JsonPropertyName("VideoSource")]
        public string VideoSource { get; set; } = string.Empty;

        [JsonPropertyName("NaxAudioSource")]
        public string NaxAudioSource { get; set; } = string.Empty;

        [JsonPropertyName("NaxAudioSourceOptionsName")]
        public string NaxAudioSourceOptionsName { get; set; } = string.Empty;

        [JsonPropertyName("NaxAudioSourceOptionsVersion")]
        public string NaxAudioSourceOptionsVersion { get; set; } = string.Empty;

        [JsonPropertyName("ActiveAudioSource")]
        public string ActiveAudioSource { get; set; } = string.Empty;

        [JsonPropertyName("ActiveVideoSource")]
        public string ActiveVideoSource { get; set; } = string.Empty;

        [JsonPropertyName("NaxActiveAudioSource")]
        public string NaxActiveAudioSource { get; set; } = string.Empty;

        [JsonPropertyName("MotionDetected")]
        public string MotionDetected { get; set; } = string.Empty;

        [JsonPropertyName("Version")]
        public string Version { get; set; } = string.Empty;
    }

    /// <summary>
    /// Text fields nested under OutputPort.DownstreamEdid. Each starts empty, so a port without
    /// this object still yields readable strings.
    /// </summary>
    public class DownstreamEdid
    {
        [JsonPropertyName("ManufacturerString")]
        public string ManufacturerString { get; set; } = string.Empty;

        [JsonPropertyName("SerialNumberString")]
        public string SerialNumberString { get; set; } = string.Empty;

        [JsonPropertyName("NameString")]
        public string NameString { get; set; } = string.Empty;

        [JsonPropertyName("PrefTimingString")]
        public string PrefTimingString { get; set; } = string.Empty;
    }

    /// <summary>
    /// Name and Type are free strings, and this class does not limit Type to any set of values.
    /// </summary>
    public class EdidEntry
    {
        [JsonPropertyName("Name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("Type")]
        public string Type { get; set; } = string.Empty;
    }

    /// <summary>
    /// CurrentEdid is a plain string, and nothing here checks it against the Name of any EdidList
    /// entry.
    /// </summary>
    public class EdidInfo
    {
        [JsonPropertyName("CurrentEdid")]
        public string CurrentEdid { get; set; } = string.Empty;

        [JsonPropertyName("EdidList")]
        public List<EdidEntry> EdidList { get; set; } = new List<EdidEntry>();
    }

    /// <summary>
    /// Unlike the other models these members have no initializer, so a payload that omits a list
    /// leaves it null and callers must null-check before enumerating. Dictionary keys come from the
    /// JSON object's property names.
    /// </summary>
    public class EdidManagement
    {
        [JsonPropertyName("CopyEdidList")]
        public Dictionary<string, CopyEdidEntryObject>? CopyEdidList { get; set; }

        [JsonPropertyName("SystemEdidList")]
        public Dictionary<string, SystemEdidEntryObject>? SystemEdidList { get; set; }

        [JsonPropertyName("CustomEdidList")]
        public Dictionary<string, CustomEdidEntryObject>? CustomEdidList { get; set; }

        [JsonPropertyName("Version")]
        public string? Version { get; set; }
    }

    public class CopyEdidEntryObject
    {
        [JsonPropertyName("Name")]
        public string? Name { get; set; }
    }

    public class SystemEdidEntryObject
    {
        [JsonPropertyName("Name")]
        public string? Name { get; set; }

        [JsonPropertyName("FileName")]
        public string? FileName { get; set; }
    }

    public class CustomEdidEntryObject
    {
        [JsonPropertyName("Name")]
        public string? Name { get; set; }

        [JsonPropertyName("FileName")]
        public string? FileName { get; set; }

        /// <summary>
        /// Stays null when the payload omits it. A value that is present must fit an unsigned
        /// 32-bit integer or deserialization fails.
        /// </summary>
        [JsonPropertyName("AppliedPortsMask")]
        public uint? AppliedPortsMask { get; set; }
    }

    public class GlobalConfig
    {
        [JsonPropertyName("GlobalEdid")]
        public string GlobalEdid { get; set; } = string.Empty;

        /// <summary>
        /// The only property in these models without JsonPropertyName, so its JSON name follows the
        /// serializer options' naming policy. With default options that is the C# name unchanged.
        /// </summary>
        public string GlobalEdidType { get; set; } = string.Empty;
    }

    /// <summary>
    /// EndpointExists is a separate flag from Ports, and the two are not kept in step. Ports starts
    /// as an empty list, so an omitted array enumerates as zero items.
    /// </summary>
    public class Input
    {
        [JsonPropertyName("EndpointExists")]
        public bool EndpointExists { get; set; }

        [JsonPropertyName("Name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("Uuid")]
        public string Uuid { get; set; } = string.Empty;

        [JsonPropertyName("EndpointId")]
        public string EndpointId { get; set; } = string.Empty;

        [JsonPropertyName("Ports")]
        public List<InputPort> Ports { get; set; } = new List<InputPort>();
    }

    public class InputPort
    {
        [JsonPropertyName("IsSyncDetected")]
        public bool IsSyncDetected { get; set; }

        [JsonPropertyName("IsSourceDetected")]
        public bool IsSourceDetected { get; set; }

        [JsonPropertyName("IsInterlacedDetected")]
        public bool IsInterlacedDetected { get; set; }

        /// <summary>
        /// Resolution and frame rate are plain ints with no conversion, and each defaults to 0 when
        /// the payload omits it.
        /// </summary>
        [JsonPropertyName("HorizontalResolution")]
        public int HorizontalResolution { get; set; }

        [JsonPropertyName("VerticalResolution")]
        public int VerticalResolution { get; set; }

        [JsonPropertyName("FramesPerSecond")]
        public int FramesPerSecond { get; set; }

        [JsonPropertyName("Uuid")]
        public string Uuid { get; set; } = string.Empty;

        [JsonPropertyName("PortType")]
        public string PortType { get; set; } = string.Empty;

        [JsonPropertyName("ColorSpace")]
        public string ColorSpace { get; set; } = string.Empty;

        [JsonPropertyName("ColorDepth")]
        public string ColorDepth { get; set; } = string.Empty;

        [JsonPropertyName("AspectRatio")]
        public string AspectRatio { get; set; } = string.Empty;

        /// <summary>
        /// Each input port owns its own EdidInfo, created empty so that Edid.EdidList can be read
        /// without a null check when the payload omits it.
        /// </summary>
        [JsonPropertyName("Edid")]
        public EdidInfo Edid { get; set; } = new EdidInfo();
    }

    /// <summary>
    /// Mirrors Input but has no EndpointId. Its ports are OutputPort objects, which carry a
    /// DownstreamEdid instead of an EdidInfo.
    /// </summary>
    public class Output
    {
        [JsonPropertyName("EndpointExists")]
        public bool EndpointExists { get; set; }

        [JsonPropertyName("Name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("Uuid")]
        public string Uuid { get; set; } = string.Empty;

        [JsonPropertyName("Ports")]
        public List<OutputPort> Ports { get; set; } = new List<OutputPort>();
    }

    /// <summary>
    /// Has IsSinkConnected in place of the input side's sync and interlace flags. Its resolution
    /// and frame-rate ints default to 0 as on InputPort.
    /// </summary>
    public class OutputPort
    {
        [JsonPropertyName("IsSinkConnected")]
        public bool IsSinkConnected { get; set; }

        [JsonPropertyName("IsSourceDetected")]
        public bool IsSourceDetected { get; set; }

        [JsonPropertyName("HorizontalResolution")]
        public int HorizontalResolution { get; set; }

        [JsonPropertyName("VerticalResolution")]
        public int VerticalResolution { get; set; }

        [JsonPropertyName("FramesPerSecond")]
        public int FramesPerSecond { get; set; }

        [JsonPropertyName("Uuid")]
        public string Uuid { get; set; } = string.Empty;

        [JsonPropertyName("PortType")]
        public string PortType { get; set; } = string.Empty;

        /// <summary>
        /// Created empty for each port, so its strings read as empty rather than null when the
        /// payload omits the object.
        /// </summary>
        [JsonPropertyName("DownstreamEdid")]
        public DownstreamEdid DownstreamEdid { get; set; } = new DownstreamEdid();
    }
}
