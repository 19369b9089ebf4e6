/*
 * Plain request models carrying optional filter, paging and price values; the properties are
 * nullable, so a field that is left out stays null, except the paging fields, which start at index
 * 0 and size 10.
 */
using PrileRex.Models_db;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;
using PrileRex.Services;


namespace PrileRex.Models
{

    public class BranchRequestViewModel
    {
        public int? comp_id { get; set; }
    }

    public class CompanyRequestViewModel
    {
        /// <summary>
        /// An explicit null assignment still replaces these defaults.
        /// </summary>
        public int? PageIndex { get; set; } = 0;
        public int? PageSize { get; set; } = 10;
    }
    public class CurrPriceRequestViewModel
    {
        public int? tr_type { get; set; }
        public int? bill_id { get; set; }
        public int? p_id { get; set; }
        public int? user_id { get; set; }
        public int? curr_id { get; set; }
        /// <summary>
        /// Held as a string, so this model does not parse or validate the date.
        /// </summary>
        public string? date_ { get; set; }
        public decimal? curr_price { get; set; }

    }

}
