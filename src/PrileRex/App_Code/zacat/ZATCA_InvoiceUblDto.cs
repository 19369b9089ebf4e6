/*
 * Carries one invoice and its lines as plain mutable properties. Defaults are currency "SAR",
 * country "SA", payment means "10", unit "PCE", VAT category "S" and 15% line VAT. Nothing here
 * computes or checks totals, so header amounts such as TaxInclusiveAmount are not tied to the line
 * values.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using Npgsql;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace PrileRex.App_Code.zacat
{
    public sealed class InvoiceUblDto
    {
        public string Currency { get; set; } = "SAR";
        public string CountryCode { get; set; } = "SA";
        public string PaymentMeansCode { get; set; } = "10";

        public string InvoiceId { get; set; }
        public DateTime IssueDateTime { get; set; }
        public ZatcaInvoiceKind Kind { get; set; }

        public string SupplierNameAr { get; set; }
        public string SupplierVat { get; set; }
        public string BuyerNameAr { get; set; }
        public string BuyerVat { get; set; }
        public string SupplierCountrySubentity { get; set; }

        public decimal TaxExclusiveAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TaxInclusiveAmount { get; set; }
        public decimal DiscountAmount { get; set; }

        // VAT (S)
        public decimal TaxPer { get; set; }

        /// <summary>
        /// Starts as an empty list, so Lines is not null unless it is reassigned.
        /// </summary>
        public List<InvoiceLineDto> Lines { get; set; } = new();
    }

    public sealed class InvoiceLineDto
    {
        public int LineNo { get; set; }
        public string NameAr { get; set; }
        public string UnitCode { get; set; } = "PCE";
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal LineExtensionAmount { get; set; }
        public string VatCategoryId { get; set; } = "S";
        /// <summary>
        /// Each line keeps its own rate, 15 unless set, independently of the header TaxPer.
        /// </summary>
        public decimal VatPercent { get; set; } = 15m;
        public decimal LineTaxAmount { get; set; }
        public decimal LineDiscountAmount { get; set; }
        public decimal LineTotalAmount { get; set; }
    }

}
