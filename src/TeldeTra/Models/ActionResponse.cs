/*
 * Models a device's JSON action response: one response holds a list of actions, each with an
 * operation, a target object and its results.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TeldeTra.Models
{
    public class Action
    {
        [JsonPropertyName("Operation")]
        public string Operation { get; set; } = string.Empty;

        [JsonPropertyName("TargetObject")]
        public string TargetObject { get; set; } = string.Empty;

        [JsonPropertyName("Results")]
        public List<ActionResult> Results { get; set; } = new List<ActionResult>();
    }

    public class ActionResponse
    {
        /// <summary>
        /// Stays an empty list when the JSON omits this property.
        /// </summary>
        [JsonPropertyName("Actions")]
        public List<Action> Actions { get; set; } = new List<Action>();
    }
}
