/*
 * Plain data classes for an e-invoicing flow: a reply and a request for unit onboarding and OTP
 * renewal, an error shape, an invoice with its lines, and the result of creating one. They hold no
 * logic, so defaults come only from initialisers. Members without an initialiser stay null, zero
 * or false until set.
 */
using System;
using System.Collections.Generic;

namespace PrileRex.Services
{



    public class OnboardingResponse
    {
        /// <summary>
        /// Success defaults to false, so a reply that never sets it reads as a failure;
        /// ErrorMessage is null until set.
        /// </summary>
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }


        // جديد من SDK
        public long? taxpayerId { get; set; }
        public long? egsUnitId { get; set; }

        public long? certificateId { get; set; }

        public int? certificateStatus { get; set; }

        public int? environmentType { get; set; }
    }

    public class RenewOtpRequest
    {
        public long UnitId { get; set; }

        public string Otp { get; set; }
    }
    public class ApiError
    {
        public string title { get; set; }
        public int status { get; set; }
        public string detail { get; set; }
        /// <summary>
        /// errors has no initialiser, so it is null when absent; each key maps to an array of
        /// messages.
        /// </summary>
        public Dictionary<string, string[]> errors { get; set; }
    }
    public class CreateInvoiceResult
    {
        public long InvoiceId { get; set; }
        /// <summary>
        /// These strings start empty rather than null, so callers can compare or append without a
        /// null check; ValidationStatus has no initialiser and can be null.
        /// </summary>
        public string InvoiceNo { get; set; } = "";
        public string Uuid { get; set; } = "";
        public string ZatcaStatus { get; set; } = "";

        public string ValidationStatus { get; set; }
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Errors and Warnings start as empty lists, so a result with none has a Count of 0, not
        /// null.
        /// </summary>
        public List<string> Errors { get; set; } = new();
        public List<string> Warnings { get; set; } = new();

        // نخزن كل شيء مهم للمراجعة الداخلية
        public string Icv { get; set; } = "";
        public string Pih { get; set; } = "";
        public string Qr { get; set; } = "";
        public string SignedXml { get; set; } = "";
        public string InvoiceHash { get; set; } = "";
        public string ClearedInvoice { get; set; } = "";
    }

    /// <summary>
    /// lines has no initialiser, so a new ZatcaInvoiceDto has lines set to null until a list is
    /// assigned.
    /// </summary>
    public class ZatcaInvoiceDto
    {
        // Identifiers
        public long taxpayerId { get; set; }
        public long egsUnitId { get; set; }
        public string invoiceNo { get; set; }
        public string uuid { get; set; }

        public string invoiceType { get; set; }

        // Dates
        public DateTime invoiceDateTime { get; set; }
        public string currencyCode { get; set; }
        public string taxCurrencyCode { get; set; }

        // ==============================
        // SELLER
        // ==============================
        public string sellerName { get; set; }
        public string vatNumber { get; set; }

        public string sellerStreet { get; set; }
        public string sellerBuildingNumber { get; set; }
        public string sellerDistrict { get; set; }
        public string sellerCity { get; set; }
        public string sellerPostalCode { get; set; }

        // ==============================
        // BUYER
        // ==============================
        public string buyerName { get; set; }
        public string buyerVatNumber { get; set; }

        public string buyerStreet { get; set; }
        public string buyerBuildingNumber { get; set; }
        public string buyerDistrict { get; set; }
        public string buyerCity { get; set; }
        public string buyerPostalCode { get; set; }

        public string buyerCountryCode { get; set; }

        // ==============================
        // TAX / TOTALS
        // ==============================
        public DateOnly supplyDate { get; set; }

        /// <summary>
        /// The totals are non-nullable decimals that default to 0, and nothing in this class checks
        /// that they agree with each other or with the lines.
        /// </summary>
        public decimal lineExtensionAmount { get; set; }
        public decimal taxExclusiveAmount { get; set; }
        public decimal taxInclusiveAmount { get; set; }
        public decimal payableAmount { get; set; }

        public decimal vatAmount { get; set; }

        /// <summary>
        /// AllowanceAmount is the only nullable total, so an absent value and zero stay distinct.
        /// </summary>
        public decimal? AllowanceAmount { get; set; }

        // ==============================
        // QR / HASH FIELDS
        // ==============================
        public string qrPlaceholder { get; set; }
        public string icv { get; set; }
        public string pihBase64 { get; set; }

        /// <summary>
        /// is_back is a non-nullable int here, while bill.is_back is int?, so filling it from a
        /// bill needs a value for null.
        /// </summary>
        public int is_back { get; set; }
        public string reasonText { get; set; }
        public string? originalInvoiceId { get; set; }
        public decimal? currencyRate { get; set; }

        // Lines
        public List<ZatcaInvoiceLineDto> lines { get; set; }
    }


    public class ZatcaInvoiceLineDto
    {
        public string lineId { get; set; }
        public string itemName { get; set; }

        public decimal quantity { get; set; }
        public string unitCode { get; set; }

        public decimal unitPrice { get; set; }

        public decimal discountAmount { get; set; }

        public decimal taxPercent { get; set; }

        public string taxCategoryId { get; set; } // e.g "S"
        public string TaxExemptionReasonCode { get; set; }
        public string TaxExemptionReason { get; set; }

        /// <summary>
        /// The three line amounts are stored values with no computation here, so whoever builds a
        /// line must set each of them.
        /// </summary>
        public decimal lineExtensionAmount { get; set; }
        public decimal taxAmount { get; set; }
        public decimal lineTotalWithVat { get; set; }
    }
}
