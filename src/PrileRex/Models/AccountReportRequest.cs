/*
 * Request and view models bound from client posts. AccountReportRequest carries a customer,
 * report, currency and date range plus DevExtreme paging, sorting and filtering fields, with
 * defaults that stay in place when the client omits a value. ZatcaConnectionConfigVm validates the
 * fields for a new ZATCA connection and derives a serial number, address string and industry from
 * them. ZatcaRenewConnectionConfigVm carries only identifiers and an OTP, with no validation
 * attributes.
 */
using DevExtreme.AspNet.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using DevExtreme.AspNet.Data;
namespace PrileRex.Models
{
    // The statement screen sends null for a currency not chosen: curr_id keeps its default.
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class AccountReportRequest
    {
        public int cus_details_id { get; set; }
        public int report_id { get; set; }
        public int curr_id { get; set; } = -1;
        /// <summary>
        /// Both dates default to "%" and keep it when omitted, or, under Newtonsoft, when sent as
        /// null.
        /// </summary>
        public string f_date { get; set; } = "%";
        public string t_date { get; set; } = "%";
        /// <summary>
        /// Starts as an empty options object rather than null.
        /// </summary>
        public DataSourceLoadOptions loadOptions { get; set; } = new DataSourceLoadOptions();
        [JsonPropertyName("filter")]
        public object Filter { get; set; }
        [JsonPropertyName("sort")]
        public SortingInfo[] Sort { get; set; }
        [JsonPropertyName("skip")]
        public int Skip { get; set; }
        [JsonPropertyName("take")]
        public int Take { get; set; }

    }

    public class ZatcaConnectionConfigVm
    {
        // Filled by ZatcaService from the request's device, not posted by the form.
        public string? Device_id { get; set; }
        public string? Email { get; set; }
        
        [Required]
        public int? BranchId { get; set; }
        [Required]
        public string VatNumber { get; set; }
        [Required]
        public string CrNumber { get; set; }
        [Required]
        public string CommonName { get; set; }
        [Required]
        public string OrganizationName { get; set; }
        [Required]
        public string BrName { get; set; }

        /// <summary>
        /// Computed on every read with a fresh Guid, so two reads never match; read it once and
        /// keep the value. Environment_Type 0 gives "1-PRO|2-{BrName}|3-{guid}", and any other
        /// value, including the default 1, gives "TST" in place of "PRO".
        /// </summary>
        public string egsSerialNumber
        {
            get
            {
                return $"1-{(Environment_Type == 0 ? "PRO" : "TST")}|2-{BrName}|3-{Guid.NewGuid()}";
            }
        }
        /// <summary>
        /// address_parts defaults to null and must be assigned before Address is read. The parts
        /// are joined by commas in building, street, district, postal code, city order.
        /// </summary>
        public string Address
        {
            get
            {

                return $"{address_parts.BuildingNumber},{address_parts.StreetName},{address_parts.District},{address_parts.PostalCode},{address_parts.City}";
            }
        }

        public string Industry
        {
            get
            {
                return BusinessCategory;
            }
        }
        [Required]
        public int Environment_Type { get; set; } = 1;
        [Required]
        public string CountryCode { get; set; } = "SA";
        [Required]
        public string BusinessCategory { get; set; }
        [Required]
        public string Otp { get; set; }
        public PrileRex.App_Code.KsaAddressValidationResult address_parts { get; set; } = null;
    }

    public class ZatcaRenewConnectionConfigVm
    {
        public string Device_id { get; set; }
        public string Email { get; set; }

        public long? BranchId { get; set; }
        public long? TaxerId { get; set; }
        public long? egsUnitId { get; set; }
        public long? certificateId { get; set; }
        public string Otp { get; set; }
    }
}
