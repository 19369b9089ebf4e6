using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using System.Text.Json.Serialization;

namespace PrileRex.Models;

// The report screens send an empty string or null for a value not chosen (item, branch, currency …): those keep their defaults.
[Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
public class OtherReportRequest
{
    public int id {get;set;}
    public int t {get;set;}
    public int report_id {get;set;}
    public int item_id {get;set;}
    public int br_id {get;set;}
    public int cus_id {get;set;}
    public int curr_id {get;set;}
    public int unit_id {get;set;}
    public string name { get; set; } = "";
    /// <summary>
    /// "%" is the default when no start date is given.
    /// </summary>
    public string f_date {get;set;} = "%";
    /// <summary>
    /// "%" is the default when no end date is given.
    /// </summary>
    public string t_date {get;set;} = "%";
    public string end_date { get; set; } = "";
    public string cus_name { get; set; } = "";
    public string br_name { get; set; } = "";
    public string item_name { get; set; } = "";
    /// <summary>
    /// Starts as an empty options object, so reading it never yields null when the client omits it.
    /// </summary>
    public DataSourceLoadOptions loadOptions { get; set; } = new DataSourceLoadOptions();
    
    // DataSourceLoadOptions Properties
    // Data Filtering
    [JsonPropertyName("filter")]
    public object? Filter { get; set; }
    
    // Data Sorting
    [JsonPropertyName("sort")]
    public SortingInfo[]? Sort { get; set; }
    
    // Data Paging
    [JsonPropertyName("skip")]
    public int Skip { get; set; }
    
    /// <summary>
    /// Binds from "take". An omitted value binds as 0.
    /// </summary>
    [JsonPropertyName("take")]
    public int Take { get; set; }
}
