/*
 * Sends e-invoicing requests to an external gateway and writes the results back onto local bill
 * records. Onboarding calls pass a connection model straight to the gateway. Invoice submission
 * runs SubmitInvoice, then BuildInvoiceAsync to turn a bill row and its items into a DTO, then the
 * POST, then update_bill_info to save hashes, QR, status, counters and a signed XML file.
 * Authenticated calls go through PostAsJsonAsync and SendWithAccessTokenAsync, which set a bearer
 * token from the session on the shared HttpClient and refresh it once on 401. If the call still
 * gets 401, the callers do a full login from the stored unit record and retry once more.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using PrileRex.App_Code;
using PrileRex.App_Code.zacat;
using PrileRex.Auth;
using PrileRex.Models;
using PrileRex.Models_db;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Threading;
using System.Threading.Tasks;


namespace PrileRex.Services
{
    public class ZatcaService
    {
        /// <summary>
        /// Shared client whose DefaultRequestHeaders.Authorization is overwritten by
        /// SendWithAccessTokenAsync before each authenticated call, so the header set for one
        /// request stays on the client for later ones.
        /// </summary>
        private readonly HttpClient _http;
        
        /// <summary>
        /// Used for unit, company and rate lookups; update_bill_info writes through the context
        /// passed in by the caller instead.
        /// </summary>
        private readonly dbcontext _db;
        private readonly IWebHostEnvironment _env;
        private readonly AuthClientService _authClientService;

        /// <summary>
        /// Root for every gateway endpoint built below. It is public, static and mutable, so a
        /// change affects all instances.
        /// </summary>
        public static string base_url = "https://einvoice-gateway.example:5002";






        public ZatcaService(HttpClient http, dbcontext db, IWebHostEnvironment env, AuthClientService authClientService)
        {
            _http = http;
           
            _db = db;
            _env = env;
            this._authClientService = authClientService;
        }

        #region API
        /// <summary>
        /// Posts onboarding details for a new unit and returns the gateway's reply, with Success
        /// forced to true once the body deserializes.
        /// </summary>
        public async Task<OnboardingResponse> StartOnboardingAsync(ZatcaConnectionConfigVm model, CancellationToken ct = default)
        {
            var url = $"{base_url}/api/zatca/onboarding/start";
            // The early return happens only when the address is invalid and has error text. An
            // invalid address with an empty Error still goes on to be sent.
            if (!model.address_parts.IsValid)
            {
                if (model.address_parts.Error?.Length > 0)
                {
                    return new()
                    {
                        Success = false,
                        ErrorMessage = model.address_parts.Error + ":p1=" + model.address_parts.BuildingNumber + ",p2=" + model.address_parts.StreetName + ",p3=" + model.address_parts.District + ",p4=" + model.address_parts.PostalCode + ",p5=" + model.address_parts.City,
                    };
                }
            }

            // Anonymous object whose property names become the JSON field names; model members
            // without an explicit name keep their own names.
            var payload = new
            {
                model.VatNumber,
                model.CrNumber,
                model.CommonName,
                model.OrganizationName,
                model.BrName,
                SerialNumber = model.egsSerialNumber,
                model.CountryCode,
                model.Address,
                model.BusinessCategory,

                Department = model.BusinessCategory,
                StreetName = model.address_parts.City,
                BuildingNumber = model.address_parts.BuildingNumber+" "+ model.address_parts.StreetName,
                BusinessAddress = model.address_parts.City+" "+ model.address_parts.PostalCode,
                PostalCode = model.address_parts.PostalCode,
                CityNameEn= model.address_parts.City,


                model.Environment_Type,
                model.Otp,

            };
            // Goes directly through _http rather than the token wrapper, so there is no refresh or
            // login retry on 401 here.
            var response = await _http.PostAsJsonAsync(url, payload, ct);
            var responseBody = await response.Content.ReadAsStringAsync(ct);
            var responseBody_ = responseBody;
            if (!response.IsSuccessStatusCode)
                return new() { Success = false, ErrorMessage = responseBody_ };

            // Deserialized without case-insensitive options, so JSON names must match
            // OnboardingResponse property casing.
            var ret = JsonSerializer.Deserialize<OnboardingResponse>(responseBody_);
            if (ret == null)
                return new() { Success = false, ErrorMessage = "Invalid response" };
            ret.Success = true;
            return ret;
        }

        /// <summary>
        /// Asks the gateway to restart onboarding for an existing taxer, unit and certificate. It
        /// uses the same refresh, login and retry path as invoice submission.
        /// </summary>
        public async Task<OnboardingResponse> RestartOnboardingAsync(ZatcaRenewConnectionConfigVm model, CancellationToken ct = default)
        {
            var url = $"{base_url}/api/zatca/onboarding/restart-existing";
            var payload = new
            {
                TaxerId = model.TaxerId,
                egsUnitId = model.egsUnitId,
                certificateId = model.certificateId,
                Otp = model.Otp,
            };
            var response = await PostAsJsonAsync(url, payload, ct);
            // Still 401 after PostAsJsonAsync's token refresh, so a full login is built from the
            // stored unit and the current user's company VAT number. FirstAsync throws if either
            // record is missing.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var unit_ = await _db.z_units.FirstAsync(x => x.egs_id == payload.egsUnitId, ct);
                var user_ = ExternalService.get_user_info();
                var comp_ = await _db.companies.FirstAsync(x => x.id == user_.comp_id, ct);
                var ok = await _authClientService.LoginAsync(new LoginRequest
                {
                    taxerId = unit_.taxer_id.ToString()!,
                    egsId = unit_.egs_id.ToString()!,
                    certId = unit_.cert_id.ToString()!,
                    otp = unit_.otp ?? "",
                    vat_number = comp_.tax_no ?? "",
                });
                if (!ok)
                {
                    Console.WriteLine("Invalid login");
                    return new()
                    {
                        ErrorMessage = "Invalid login",
                        Success = false,
                    };
                }
                // The failed response is disposed before the retry. The second response is not
                // checked for 401 again and any non-success falls through to the error return.
                response.Dispose();
                response = await PostAsJsonAsync(url, payload, ct);

            }
            var responseBody = await response.Content.ReadAsStringAsync(ct);
            var responseBody_ = responseBody;
            if (!response.IsSuccessStatusCode)
                return new() { Success = false,  ErrorMessage= responseBody_ };

            var ret = JsonSerializer.Deserialize<OnboardingResponse>(responseBody_);
            if (ret == null)
                return new() { Success = false, ErrorMessage = "Invalid response" };
            ret.Success = true;
            return ret;
        }

        /// <summary>
        /// Asks the gateway to stop an existing unit. The payload has no OTP; the 401 handling and
        /// result parsing match RestartOnboardingAsync.
        /// </summary>
        public async Task<OnboardingResponse> StopOnboardingAsync(ZatcaRenewConnectionConfigVm model, CancellationToken ct = default)
        {
            var url = $"{base_url}/api/zatca/onboarding/stop-existing";
            var payload = new
            {
                model.TaxerId,
                model.egsUnitId,
                model.certificateId,
            };
            var response = await PostAsJsonAsync(url, payload, ct);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var unit_ = await _db.z_units.FirstAsync(x => x.egs_id == payload.egsUnitId, ct);
                var user_ = ExternalService.get_user_info();
                var comp_ = await _db.companies.FirstAsync(x => x.id == user_.comp_id, ct);
                var ok = await _authClientService.LoginAsync(new LoginRequest
                {
                    taxerId = unit_.taxer_id.ToString()!,
                    egsId = unit_.egs_id.ToString()!,
                    certId = unit_.cert_id.ToString()!,
                    otp = unit_.otp ?? "",
                    vat_number = comp_.tax_no ?? "",
                });
                if (!ok)
                {
                    Console.WriteLine("Invalid login");
                    return new()
                    {
                        ErrorMessage = "Invalid login",
                        Success = false,
                    };
                }
                response.Dispose();
                response = await PostAsJsonAsync(url, payload, ct);
            }
            var responseBody = await response.Content.ReadAsStringAsync(ct);
            var responseBody_ = responseBody;
            if (!response.IsSuccessStatusCode)
                return new() { Success = false, ErrorMessage = responseBody_ };

            var ret = JsonSerializer.Deserialize<OnboardingResponse>(responseBody_);
            if (ret == null)
                return new() { Success = false, ErrorMessage = "Invalid response" };
            ret.Success = true;
            return ret;
        }

        /// <summary>
        /// Builds the invoice, submits it, and on success writes the result back to the bill. Both
        /// the built DTO and the gateway's answer end up in the returned CreateInvoiceResult.
        /// </summary>
        public async Task<CreateInvoiceResult> SubmitInvoice(
            dbcontext _context, 
            bill billEntity,
            System.Data.DataTable dt_bill, 
            invoice_item[] invoice_item_s, 
            CancellationToken ct = default)
        {
            var url = $"{base_url}/api/invoices/create-and-submit";
            // BuildInvoiceAsync returns null on any failure, in which case nothing is sent and a
            // failed result is returned.
            var payload = await BuildInvoiceAsync(dt_bill, invoice_item_s, ct);
            if (payload == null)
            {
                return new()
                {
                    HttpStatusCode = 400,
                    ValidationStatus = "Invalid invoice",
                    Errors = new() { "Invalid invoice" },
                };
            }
            Console.WriteLine(JsonSerializer.Serialize(payload));
            var response = await PostAsJsonAsync(url, payload, ct);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                
                    // The login here takes its VAT number from the bill row's tax_no rather than
                    // from the company table.
                    var unit_ = await _db.z_units.FirstAsync(x => x.egs_id == payload.egsUnitId, ct);
                    var ok = await _authClientService.LoginAsync(new LoginRequest
                    {
                        taxerId = unit_.taxer_id.ToString()!,
                        egsId = unit_.egs_id.ToString()!,
                        certId = unit_.cert_id.ToString()!,
                        otp = unit_.otp ?? "",
                        vat_number = dt_bill.Rows[0]["tax_no"].ToString()!,
                    });
                    if (!ok)
                    {
                        Console.WriteLine("Invalid login");
                        return new()
                        {
                            ValidationStatus = "Invalid login",
                            Errors = new() { "Invalid login" },
                        };
                    }
                    response.Dispose();
                    response = await PostAsJsonAsync(url, payload, ct);
                
            }
            var responseBody = await response.Content.ReadAsStringAsync(ct);
            var responseBody_ = responseBody;
            Console.WriteLine($"st={response.IsSuccessStatusCode}:{response.StatusCode}");
            if (!response.IsSuccessStatusCode)
            {
                // The error body is read as ApiError. Its field-keyed errors are flattened, so a
                // key "x" with messages "a" and "b" gives "x: a" and "x: b". ValidationStatus
                // keeps the raw body serialized again as a JSON string.
                var rr1 = JsonSerializer.Deserialize<ApiError>(responseBody_);

                var err_ = new CreateInvoiceResult
                {
                    HttpStatusCode = rr1.status,
                    ValidationStatus = JsonSerializer.Serialize(responseBody_),
                };
                if (rr1.errors != null)
                    err_.Errors = rr1.errors.SelectMany(x => x.Value.Select(v => $"{x.Key}: {v}")).ToList();
                return err_;
            }

            // Case-insensitive matching lets camelCase JSON fill the PascalCase result properties.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
            var ret = JsonSerializer.Deserialize<CreateInvoiceResult>(responseBody_, options);
            if (ret == null)
            {
                Console.WriteLine("Invalid response");
                return new()
                {
                    ValidationStatus = "Invalid response",
                    Errors = new() { "Invalid response" }
                };
            }
            // Saving happens only after a successful, parsed response. An exception inside
            // update_bill_info is logged there and passed on to this caller.
            await update_bill_info(_context, billEntity, ret, dt_bill, payload.currencyRate.GetValueOrDefault(), ct);

            return ret;
        }

        /// <summary>
        /// Copies the gateway's result onto the bill, advances the unit's chain (pih and icv) and
        /// stores the signed XML on disk. Everything is saved in one SaveChangesAsync.
        /// </summary>
        public async Task update_bill_info(dbcontext _context,
            bill billEntity,
            CreateInvoiceResult zatca_inv, System.Data.DataTable dt_bill, decimal currencyRate, CancellationToken ct = default)
        {
            try
            {
                var user_ = ExternalService.get_user_info();

                // The direct Qr value is stored only for bills with no buyer VAT number, the ones
                // BuildInvoiceAsync marks as simplified.
                if (dt_bill.Rows[0]["cus_vat_no"].ToString()!.Length == 0)
                {
                    billEntity.qr = zatca_inv.Qr;
                    


                }
                billEntity.z_pih = zatca_inv.Pih;
                billEntity.z_uuid = zatca_inv.Uuid;
                billEntity.z_inv_hash = zatca_inv.InvoiceHash;
                billEntity.z_user_id = user_.user_id;
                billEntity.z_date = DateOnly.FromDateTime(DateTime.Now);
                // Builds a pipe-separated reply. Status S, validation V, one error E and one
                // warning W give "S|V|Error:E|Warning:W", errors always before warnings.
                billEntity.z_reply = zatca_inv.ZatcaStatus + "|" + zatca_inv.ValidationStatus;
                zatca_inv.Errors.ForEach(e => { billEntity.z_reply += "|Error:" + e; });
                zatca_inv.Warnings.ForEach(w => { billEntity.z_reply += "|Warning:" + w; });
                
                billEntity.z_cleared_inv = zatca_inv.ClearedInvoice;
                // A non-empty cleared invoice replaces any QR set above with the one embedded in
                // that cleared XML.
                if (zatca_inv.ClearedInvoice.Length > 0)
                {
                    billEntity.qr = GetQrBase64FromClearedInvoice(zatca_inv.ClearedInvoice);
                }
                billEntity.z_code = zatca_inv.HttpStatusCode.ToString();
                // Statuses match case-insensitively by lowering both sides. With no match z_status
                // keeps its previous value.
                var statusName = zatca_inv.ZatcaStatus.ToLower();
                var zs = await _context.z_statuses.FirstOrDefaultAsync(z => z.name.ToLower() == statusName);
                if (zs != null) {
                    billEntity.z_status = zs.id;
                }
                // The unit's previous-invoice hash and counter are taken from the gateway reply.
                // int.Parse throws on a non-numeric Icv, which aborts the whole save.
                var unit_ = await _context.z_units.FirstAsync(x => x.id == billEntity.z_unit_id);
                unit_.pih = zatca_inv.Pih;
                unit_.icv = int.Parse(zatca_inv.Icv);

                // A random number keeps resubmissions of the same bill from overwriting an earlier
                // file. For bill 15, random 123, is_back 1 and tax number T the name is
                // "15_<bill_date>_123_CreditNote_T_signed.xml".
                Random random = new Random();
                var rr_ = "_" + random.Next().ToString();
                var file_dir = Path.Combine(_env.ContentRootPath, "UploadFiles\\");
                var file_name = file_dir +
                    $"{dt_bill.Rows[0]["bill_id"]}_{dt_bill.Rows[0]["bill_date"]}{rr_}"+ (dt_bill.Rows[0]["is_back"].ToString().Equals("1")?"_CreditNote":"") + $"_{dt_bill.Rows[0]["tax_no"]}_signed.xml";
                // SignedXml is base64 UTF-8 XML. It is decoded, normalized and saved formatted,
                // and only the file name without the directory is stored on the bill.
                var xmlDoc = UblNamespaceFixer.NormalizeInvoiceXml(Encoding.UTF8.GetString(Convert.FromBase64String(zatca_inv.SignedXml)));
                XmlPrettyFormatter.SaveFormattedUtf8(xmlDoc,file_name);
                billEntity.xml_file = file_name.Replace(file_dir, "");
                billEntity.curr_price_sar = currencyRate;
                // All bill and unit changes are written in this one call. Any exception above
                // means none of them are persisted, and it is logged and passed on to the caller.
                await _context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error:update_bill_info:" + ex.Message + ":" + ex.InnerException);
                throw;
            }
        }

        /// <summary>
        /// Returns the base64 QR payload from the AdditionalDocumentReference whose ID is QR in a
        /// base64-encoded UBL invoice. It returns "" when no such node exists and throws on bad
        /// base64 or XML.
        /// </summary>
        public static string GetQrBase64FromClearedInvoice(string clearedInvoiceBase64)
        {
            // Step 1: Decode Base64 => Get XML
            var xmlBytes = Convert.FromBase64String(clearedInvoiceBase64);
            var xmlContent = Encoding.UTF8.GetString(xmlBytes);

            // Step 2: Parse XML
            var xmlDoc = new XmlDocument();
            // Whitespace is preserved so the document loads exactly as signed.
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.LoadXml(xmlContent);

            // Step 3: Add namespaces for UBL 2.1 XPath
            var nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsMgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            nsMgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            // Step 4: Extract <EmbeddedDocumentBinaryObject> from ID "QR"
            var node = xmlDoc.SelectSingleNode("//cac:AdditionalDocumentReference[cbc:ID='QR']/cac:Attachment/cbc:EmbeddedDocumentBinaryObject", nsMgr);
            var qrBase64 = node?.InnerText;

            return qrBase64 ?? "";
        }

        /// <summary>
        /// Maps the first bill row and the item array into the gateway DTO. Any exception is logged
        /// and turned into a null result, which SubmitInvoice treats as an invalid invoice.
        /// </summary>
        public async Task<ZatcaInvoiceDto> BuildInvoiceAsync(System.Data.DataTable dt_bill, invoice_item[] invoice_item_s, CancellationToken ct = default)
        {
            try
            {
                Console.WriteLine($"BuildInvoiceAsync:items:" + invoice_item_s.Length);
                int br_id = int.Parse(dt_bill.Rows[0]["br_id"].ToString()!);
                // SingleAsync throws unless exactly one active unit exists for the branch, which
                // leads to the null result.
                var unit_ = await _db.z_units.SingleAsync(x => x.br_id == br_id && x.is_active == 1, ct);
                int _lineId = 1;

                var lines = new List<ZatcaInvoiceLineDto>();

                decimal sumN = 0;
                decimal sumTax = 0;
                decimal sumDisc = 0;
                decimal sumLine = 0;
                decimal sumTaxin = decimal.Parse(dt_bill.Rows[0]["tax_amount"].ToString()!);
                // Line IDs run 1, 2, 3 in item order. unitPrice is total/qty rounded to 6 places,
                // so total 10 and qty 3 give 3.333333. A zero qty throws and yields null.
                foreach (var p in invoice_item_s)
                {
                    lines.Add(new ZatcaInvoiceLineDto
                    {
                        lineId = _lineId.ToString(),
                        itemName = p.name,
                        quantity = p.qty,
                        unitCode = p.unit_code,
                        unitPrice = (decimal)Math.Round((decimal)(p.total / p.qty), 6),
                        discountAmount = p.disc,
                        taxPercent = p.tax_per,
                        taxCategoryId = "S",
                        lineExtensionAmount = p.total,
                        taxAmount = p.tax,
                        lineTotalWithVat = p.total + p.tax,
                    });
                    // Per-line totals are pre-discount while the document net subtracts discounts.
                    // Items (100, disc 10, tax 13.5) and (50, 0, 7.5) give lineExtension 150,
                    // taxExclusive 140, VAT 21 and taxInclusive/payable 161.
                    sumN += (p.total - p.disc);
                    sumTax += p.tax;
                    sumDisc += p.disc;
                    sumLine += p.total;
                    _lineId++;
                }
                var buyerAddress = KsaAddressValidationResult.ValidateKsaAddress(dt_bill.Rows[0]["cus_address"].ToString()!);
                // Buyer address parts are sent only when the address parses as a valid KSA address
                // and a buyer VAT number exists; otherwise all five are empty strings.
                bool validAddress_ = buyerAddress.IsValid && dt_bill.Rows[0]["cus_vat_no"].ToString()!.Length > 0;
                var is_back = int.Parse(dt_bill.Rows[0]["is_back"].ToString()!);

                // Accepts the stored date either with a space or with a "T" separator, in exact
                // 24-hour format with seconds, culture-independent.
                var d_time = DateTime.ParseExact(dt_bill.Rows[0]["date_time"].ToString()!.Replace("T", " "), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                var ret = new ZatcaInvoiceDto
                {

                    taxpayerId = unit_.taxer_id.GetValueOrDefault(),
                    egsUnitId = unit_.egs_id.GetValueOrDefault(),
                    invoiceNo = dt_bill.Rows[0]["bill_id"].ToString()!,
                    uuid = Guid.NewGuid().ToString(),
                    invoiceType = dt_bill.Rows[0]["cus_vat_no"].ToString()!.Length > 0 ? "standard" : "simplified",
                    invoiceDateTime = d_time,
                    currencyCode = dt_bill.Rows[0]["curr_code"].ToString()!,
                    taxCurrencyCode = "SAR",
                    currencyRate = ExternalService.GetRate(_db, dt_bill.Rows[0]["curr_code"].ToString(), d_time),
                    sellerName = dt_bill.Rows[0]["org_name"].ToString()!,
                    vatNumber = dt_bill.Rows[0]["tax_no"].ToString()!,
                    buyerName = dt_bill.Rows[0]["cus_name"].ToString()!,
                    buyerVatNumber = dt_bill.Rows[0]["cus_vat_no"].ToString()!,


                    #region address
                    buyerStreet = !validAddress_ ? "" : buyerAddress.StreetName,
                    buyerBuildingNumber = !validAddress_ ? "" : buyerAddress.BuildingNumber,
                    buyerDistrict = !validAddress_ ? "" : buyerAddress.District,
                    buyerCity = !validAddress_ ? "" : buyerAddress.City,
                    buyerPostalCode = !validAddress_ ? "" : buyerAddress.PostalCode,
                             #endregion

                    buyerCountryCode = "SA",
                    supplyDate = DateOnly.FromDateTime(d_time),
                    lineExtensionAmount = sumLine,
                    taxExclusiveAmount = sumN,
                    taxInclusiveAmount = sumN + sumTax,
                    payableAmount = sumN + sumTax,
                    vatAmount = sumTax,
                    AllowanceAmount = sumDisc,

                    qrPlaceholder = "",
                    icv = "1", //invoice counter
                    pihBase64 = "",

                    lines = lines
                };
                // A credit note carries the bill's remarks as the reason and r_bill_id as the
                // referenced original invoice.
                if (is_back == 1)
                {
                    ret.is_back = 1;
                    ret.reasonText = dt_bill.Rows[0]["remarks"].ToString()!;
                    ret.originalInvoiceId = dt_bill.Rows[0]["r_bill_id"].ToString()!;
                }


                Console.WriteLine($"BuildInvoiceAsync:items:" + invoice_item_s.Length + ":" + ret.lines.Count);
                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error:BuildInvoiceAsync:" + ex.Message + ":" + ex.InnerException);
                return null!;
            }
        }

        /// <summary>
        /// Authenticated GET with one refresh-and-retry on 401. If the refresh fails, the original
        /// 401 response is returned undisposed.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string url)
        {
            var response = await SendWithAccessTokenAsync(client => _http.GetAsync(url));

            if (response.StatusCode != HttpStatusCode.Unauthorized)
                return response;

            var refreshed = await _authClientService.RefreshAsync();
            if (!refreshed)
                return response;

            // retry once
            response.Dispose();
            return await SendWithAccessTokenAsync(client => _http.GetAsync(url));
        }

        /// <summary>
        /// Authenticated JSON POST. A non-401 reply returns at once. On 401 it refreshes the token
        /// and retries exactly once, returning the second reply whatever its status.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsJsonAsync<T>(
            string url,
            T data,
            CancellationToken ct = default)
        {
            var response = await SendWithAccessTokenAsync(client =>
        _http.PostAsJsonAsync(url, data));

            if (response.StatusCode != HttpStatusCode.Unauthorized)
                return response;

            var refreshed = await _authClientService.RefreshAsync();
            if (!refreshed)
                return response;

            // retry once
            response.Dispose();
            return await SendWithAccessTokenAsync(client =>
                client.PostAsJsonAsync(url, data));
        }

        /// <summary>
        /// Puts the session's access token on the shared client only when one is present. With a
        /// blank token, whatever header was set earlier stays in place.
        /// </summary>
        private async Task<HttpResponseMessage> SendWithAccessTokenAsync(
            Func<HttpClient, Task<HttpResponseMessage>> action)
        {
            var access_token_ = SessionHelper.GetSessionValue("access_token");
            if (!string.IsNullOrWhiteSpace(access_token_))
            {
                _http.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", access_token_);
            }
            var response = await action.Invoke(_http);

            return response;
        }



        #endregion


        /// <summary>
        /// Turns a backend error body into ApiError. It returns null for blank input or unparseable
        /// JSON.
        /// </summary>
        public static ApiError ParseBackendError(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return null;

            try
            {
                using var doc = JsonDocument.Parse(input);

                JsonElement root = doc.RootElement;

                string json;
                // Handles bodies that were serialized a second time as a JSON string, such as the
                // ValidationStatus SubmitInvoice builds, by unwrapping the string before reading
                // it.
                if (root.ValueKind == JsonValueKind.String)
                {
                    // Case 1: string was JSON-encoded → unwrap
                    json = root.GetString() ?? "";
                }
                else
                {
                    // Case 2: already raw JSON
                    json = input;
                }
                var ret = JsonSerializer.Deserialize<ApiError>(json, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
                // A JSON null yields a synthetic ApiError with status 500 and the raw JSON as
                // detail, not a null result.
                if (ret == null)
                {
                    ret = new ApiError();
                    ret.title = "Error";
                    ret.status = 500;
                    ret.detail = json;
                }
                return ret;
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error:ParseBackendError:"+ex.Message + ":" + ex.InnerException);
                return null!;
            }
        }

    }
}
