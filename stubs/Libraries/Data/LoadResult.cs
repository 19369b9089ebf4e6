// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Data.ResponseModel), written here from
// the callers, since no registry serves it. The load response, serialized (by Newtonsoft.Json or
// System.Text.Json alike) as the client store expects: {data, totalCount, groupCount, summary}.
using System.Collections;

namespace DevExtreme.AspNet.Data.ResponseModel
{
    public class LoadResult
    {
        [Newtonsoft.Json.JsonProperty("data")]
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public IEnumerable Data { get; set; }

        /// <summary>-1 when not asked for.</summary>
        [Newtonsoft.Json.JsonProperty("totalCount")]
        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int TotalCount { get; set; } = -1;

        [Newtonsoft.Json.JsonProperty("groupCount")]
        [System.Text.Json.Serialization.JsonPropertyName("groupCount")]
        public int GroupCount { get; set; } = -1;

        [Newtonsoft.Json.JsonProperty("summary")]
        [System.Text.Json.Serialization.JsonPropertyName("summary")]
        public object[] Summary { get; set; }
    }
}
