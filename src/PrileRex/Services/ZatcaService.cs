/*
 * Connects the application to a remote e-invoicing backend at the configured zatca_url. It starts,
 * restarts and stops device onboarding, and turns a bill (read from a DataTable) and its item
 * array into an invoice that is submitted for signing. SubmitInvoice calls BuildInvoiceAsync and
 * posts through the token-carrying PostAsJsonAsync wrapper. On success it hands the reply to
 * update_bill_info, which writes the hash, UUID, QR, status and a saved signed XML file back onto
 * the bill and updates the unit's PIH and ICV. All requests share one HttpClient, whose default
 * Authorization header SendWithAccessTokenAsync sets from the session's access_token, and on a 401
 * the onboarding calls and SubmitInvoice log in again with the unit's stored ids and OTP, then
 * retry once.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using PrileRex.App_Code.zacat;
using PrileRex.Models;
using PrileRex.Models_db;
using System;
using System.Collections.Generic;
using System.Data;
using System.Formats.Asn1;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace PrileRex.Services
{
    public class ZatcaService
    {
        /// <summary>
        /// Both settings are read once, when the type is first used, and are shared by every
        /// instance. base_url prefixes every endpoint, and xml_path is the folder where signed
        /// invoices are saved.
        /// </summary>
        public static string base_url= DB.fun.get_web_conf3("zatca_url");
        public static string xml_path = DB.fun.get_web_conf3("zatca_xml_path");

        /// <summary>
        /// One shared client. SendWithAccessTokenAsync changes its default Authorization header, so
        /// that header stays on every later request made through it, including the direct posts in
        /// the onboarding methods.
        /// </summary>
        private readonly HttpClient _http;
        private readonly dbcontext _db;
        private readonly IWebHostEnvironment _env;
        public ZatcaService(HttpClient http,dbcontext db, IWebHostEnvironment env, AuthClientService authClientService)
        {
            _http = http;
            _db = db;
            _env = env;
            _authClientService = authClientService;
        }

        /// <summary>
        /// Stamps the model with the current device id and email from the HTTP context, then posts
        /// the certificate request fields. It returns a failure without calling out when the
        /// address parts are invalid and carry an error text.
        /// </summary>
        public async Task<OnboardingResponse> StartOnboardingAsync(ZatcaConnectionConfigVm model, CancellationToken ct = default)
        {
            var url = base_url + "/api/zatca/onboarding/start";

            var Device_id = PrileRex.App_Code.Auth.DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);
            model.Device_id = Device_id;
            model.Email = PrileRex.App_Code.Auth.DeviceHelper.GetEmail(SessionHelper._httpContextAccessor.HttpContext);
            // organizationUnitName takes the branch name and industry repeats businessCategory.
            // plotIdentification joins city and postal code with a space, e.g. City "Riyadh" and
            // PostalCode "12345" give "Riyadh 12345".
            var payload = new
            {
                vatNumber = model.VatNumber,
                crn = model.CrNumber,
                commonName = model.CommonName,
                organizationName = model.OrganizationName,
                organizationUnitName = model.BrName,
                egsSerialNumber = model.egsSerialNumber,
                countryName = model.CountryCode ,
                locationAddress = model.Address,
                businessCategory = model.BusinessCategory,
                industry = model.BusinessCategory,
                streetName = model.address_parts.StreetName,
                buildingNumber = model.address_parts.BuildingNumber ,
                plotIdentification = model.address_parts.City+" "+model.address_parts.PostalCode,
                postalCode= model.address_parts.PostalCode,
                cityName = model.address_parts.City,
                environment_Type = model.Environment_Type,
                otp = model.Otp,
                Device_id = model.Device_id,
                email = model.Email,
            };
            // An invalid address whose Error is empty or null does not return here and is posted
            // as it is. The message lists the five parts as p1 to p5: building, street, district,
            // postal code, city.
            if (!model.address_parts.IsValid)
            {
                if(model.address_parts.Error?.Length > 0)
                {
                    return new OnboardingResponse
                    {
                        Success = false,
                        ErrorMessage = model.address_parts.Error + ":p1=" + model.address_parts.BuildingNumber + ",p2=" + model.address_parts.StreetName + ",p3=" + model.address_parts.District + ",p4=" + model.address_parts.PostalCode + ",p5=" + model.address_parts.City
                    };
                }
            }

            // Posted directly on the client rather than through the wrapper, so no token refresh
            // or retry happens here.
            var response = await _http.PostAsJsonAsync(url, payload, ct);

            string json = await response.Content.ReadAsStringAsync(ct);

            // A non-2xx reply returns its raw body as the error message.
            if (!response.IsSuccessStatusCode)
            {
                return new OnboardingResponse
                {
                    Success = false,
                    ErrorMessage = json
                };
            }
            var result = JsonSerializer.Deserialize<OnboardingResponse>(json);

             if (result is null)
            {
                return new OnboardingResponse { Success = false, ErrorMessage = "Invalid response" };
            }

            // Success is set here after any 2xx reply that deserializes, whatever the body held
            // for it.
            result.Success = true;

            return result;
        }

        /// <summary>
        /// Uses the same device and email stamping as onboarding start. It identifies an existing
        /// unit by taxer, EGS unit and certificate ids plus an OTP.
        /// </summary>
        public async Task<OnboardingResponse> RestartOnboardingAsync(ZatcaRenewConnectionConfigVm model, CancellationToken ct = default)
        {
            var url = $"{base_url}/api/zatca/onboarding/restart-existing";

            var Device_id = PrileRex.App_Code.Auth.DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);
            model.Device_id = Device_id;
            model.Email = PrileRex.App_Code.Auth.DeviceHelper.GetEmail(SessionHelper._httpContextAccessor.HttpContext);
            var payload = new
            {
                taxerId = model.TaxerId,
                egsUnitId = model.egsUnitId,
                certificateId = model.certificateId,
                otp = model.Otp,
                Device_id = model.Device_id,
                email = model.Email
            };

            var response = await _http.PostAsJsonAsync(url, payload, ct);

            // On 401 the unit is looked up by its EGS id and the company by the session user's
            // comp_id, and FirstAsync throws if either row is missing. After a successful login
            // the same payload is posted once more, and a second 401 falls through to the generic
            // failure below.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var egs_z_unit = await _db.z_units.FirstAsync(x=>x.egs_id == payload.egsUnitId,ct);
                var user_ = ExternalService.get_user_info();
                var company = await _db.companies.FirstAsync(x => x.id == user_.comp_id,ct);


                var result_login = await _authClientService.LoginAsync(new LoginRequest
                {
                    taxerId = egs_z_unit.taxer_id.ToString(),
                    egsId = egs_z_unit.egs_id.ToString(),
                    certId = egs_z_unit.cert_id.ToString(),
                    otp = egs_z_unit.otp ?? "",
                    vat_number = company.tax_no ?? "",
                });
                if (result_login == false)
                {
                    System.Console.WriteLine("Unauthorized");
                    return new OnboardingResponse
                    {

                        ErrorMessage = "Unauthorized",
                        Success = false
                    };
                }
               
                // The first response is released before the retry replaces it.
                response.Dispose();
                response = await _http.PostAsJsonAsync(url, payload, ct);
            }
            var json = await response.Content.ReadAsStringAsync(ct);

            if (!response.IsSuccessStatusCode)
            {
                return new OnboardingResponse
                {
                    Success = false,
                    ErrorMessage = json
                };
            }


            var result = JsonSerializer.Deserialize<OnboardingResponse>(json);

            if (result is null)
            {
                return new OnboardingResponse { Success = false, ErrorMessage = "Invalid response" };
            }

            result.Success = true;

            return result;
        }
        /// <summary>
        /// Mirrors RestartOnboardingAsync but sends no OTP in the payload; its re-login also passes
        /// the email.
        /// </summary>
        public async Task<OnboardingResponse> StopOnboardingAsync(ZatcaRenewConnectionConfigVm model, CancellationToken ct = default)
        {
            var url = $"{base_url}/api/zatca/onboarding/stop-existing";

            var Device_id = PrileRex.App_Code.Auth.DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);
            model.Device_id = Device_id;
            model.Email = PrileRex.App_Code.Auth.DeviceHelper.GetEmail(SessionHelper._httpContextAccessor.HttpContext);

            var payload = new
            {
                taxerId = model.TaxerId,
                egsUnitId = model.egsUnitId,
                certificateId = model.certificateId,
                Device_id = model.Device_id,
                email = model.Email
            };



            var response = await _http.PostAsJsonAsync(url, payload, ct);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                var egs_z_unit = await _db.z_units.FirstAsync(x => x.egs_id == payload.egsUnitId, ct);
                var user_ = ExternalService.get_user_info();
                var company = await _db.companies.FirstAsync(x => x.id == user_.comp_id, ct);

                var result_login = await _authClientService.LoginAsync(new LoginRequest
                {
                    taxerId = egs_z_unit.taxer_id.ToString(),
                    egsId = egs_z_unit.egs_id.ToString(),
                    certId = egs_z_unit.cert_id.ToString(),
                    otp = egs_z_unit.otp ?? "",
                    vat_number = company.tax_no ?? "",
                    email = model.Email,
                });
                if(result_login == false)
                {
                    System.Console.WriteLine("Unauthorized");
                    return new OnboardingResponse
                    {

                        ErrorMessage = "Unauthorized",
                        Success = false
                    };
                }
               
                response.Dispose();
                response = await _http.PostAsJsonAsync(url, payload, ct);
            }
            var json = await response.Content.ReadAsStringAsync(ct);

            if (!response.IsSuccessStatusCode)
            {
                return new OnboardingResponse
                {
                    Success = false,
                    ErrorMessage = json
                };
            }


            var result = JsonSerializer.Deserialize<OnboardingResponse>(json);

            if (result is null)
            {
                return new OnboardingResponse { Success = false, ErrorMessage = "Invalid response" };
            }

            result.Success = true;

            return result;
        }


        /// <summary>
        /// Returns 400 with "Invalid invoice" when BuildInvoiceAsync yields null. The bill is only
        /// written after a 2xx reply that deserializes.
        /// </summary>
        public async Task<CreateInvoiceResult> SubmitInvoice(dbcontext _context, bill billEntity, DataTable dt_bill, invoice_item[] invoice_item_s, CancellationToken ct = default)
        {
            // send invoice
            string url = base_url +"/api/invoices/create-and-submit";

        var payload = await BuildInvoiceAsync(dt_bill, invoice_item_s);
            if (payload is null)
            {
                return new CreateInvoiceResult
                {
                    HttpStatusCode = 400,
                    ValidationStatus = "Invalid invoice",
                    Errors = new() { "Invalid invoice" },
                };
            }
            Console.WriteLine(JsonSerializer.Serialize(payload));
            // The wrapper already refreshes the token and retries once on 401. The block below
            // handles a 401 that remains after that, logging in with the unit's stored ids and OTP
            // and the seller VAT from the bill row.
            var response = await PostAsJsonAsync(url, payload, ct);

            if(response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // FirstAsync throws if no unit has this EGS id, and the exception is not caught in
                // this method.
                var egs_z_unit = await _db.z_units.FirstAsync(x => x.egs_id == payload.egsUnitId, ct);
                var result_login = await _authClientService.LoginAsync(new LoginRequest
                {
                    taxerId = egs_z_unit.taxer_id.ToString(),
                    egsId = egs_z_unit.egs_id.ToString(),
                    certId = egs_z_unit.cert_id.ToString(),
                    otp = egs_z_unit.otp ?? "",
                    vat_number = dt_bill.Rows[0]["tax_no"].ToString(),
                });
                if(result_login == false)
                {
                    System.Console.WriteLine("Unauthorized");
                    return new CreateInvoiceResult
                    {
                        HttpStatusCode = 401,
                        ValidationStatus = "Unauthorized",
                        Errors = new() { "Unauthorized" },
                    };
                }
                response.Dispose();
                // The retry goes through the wrapper, so it carries the token of the new login.
                response = await PostAsJsonAsync(url, payload, ct);// result_login == true
            }
             var json = await response.Content.ReadAsStringAsync(ct);
            Console.WriteLine($"st={response.IsSuccessStatusCode}:{response.StatusCode}");
            if (!response.IsSuccessStatusCode)
            {
                // The status falls back to the HTTP code when the body has none or cannot be
                // parsed. ValidationStatus holds the body serialized as a JSON string, so it
                // arrives quoted and escaped.
                var result = ParseBackendError(json);

                var error_result = new CreateInvoiceResult
                {
                    HttpStatusCode = result?.status ?? (int)response.StatusCode,
                    ValidationStatus = JsonSerializer.Serialize(json),
                };
                if (result?.errors != null)
                {
                    // Flattens the field-to-messages map into "key: message" entries, e.g.
                    // {"vat":["missing","bad"]} gives "vat: missing" and "vat: bad".
                    error_result.Errors = result?.errors?.SelectMany(x => x.Value.Select(v => x.Key + ": " + v)).ToList();

                }
                return error_result;
            }


            // Case-insensitive matching lets camelCase reply fields bind to the result properties.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };


            var result_success = JsonSerializer.Deserialize<CreateInvoiceResult>(json, options);

            if (result_success is null)
            {
                Console.WriteLine("Invalid response");
                return new CreateInvoiceResult
                {
                    ValidationStatus = "Invalid response",
                    Errors = new() { "Invalid response" },
                };
              
            }

            // The rate used when building the payload is stored on the bill as curr_price_sar.
            await update_bill_info(_context, billEntity, result_success,dt_bill, (decimal)payload.currencyRate);

            return result_success;
        }

        /// <summary>
        /// Expects Errors, Warnings, ClearedInvoice, ZatcaStatus, Icv and SignedXml to be non-null.
        /// Any exception here, such as a non-numeric Icv or bad Base64, is logged and rethrown.
        /// SaveChangesAsync only runs at the end, so nothing is saved on failure.
        /// </summary>
        public async Task update_bill_info(dbcontext _context, bill billEntity, CreateInvoiceResult zatca_inv,DataTable dt_bill,decimal currencyRate, CancellationToken ct = default)
        {
            try
            {
                var user_ = ExternalService.get_user_info();
              
                // The reply's QR is taken only when the bill has no buyer VAT number. A non-empty
                // cleared invoice below replaces it with the QR read from that XML.
                if (dt_bill.Rows[0]["cus_vat_no"].ToString().Length == 0)
                {
                    billEntity.qr = zatca_inv.Qr;

                }
                billEntity.z_pih = zatca_inv.Pih;
                billEntity.z_uuid = zatca_inv.Uuid;
                billEntity.z_inv_hash = zatca_inv.InvoiceHash;
                billEntity.z_user_id = user_.user_id;
                billEntity.z_date = DateOnly.FromDateTime(DateTime.Now);
                // z_reply joins the status, the validation result and each error and warning with
                // "|", e.g. status CLEARED, validation PASS and one warning W1 give
                // "CLEARED|PASS|Warning:W1".
                billEntity.z_reply = zatca_inv.ZatcaStatus + "|" + zatca_inv.ValidationStatus;
                zatca_inv.Errors.ForEach(e => { billEntity.z_reply += "|Error:" + e; });
                zatca_inv.Warnings.ForEach(w => { billEntity.z_reply += "|Warning:" + w; });

                billEntity.z_cleared_inv = zatca_inv.ClearedInvoice;

                if (zatca_inv.ClearedInvoice.Length > 0)
                {
                    billEntity.qr = GetQrBase64FromClearedInvoice(zatca_inv.ClearedInvoice);
                }
              
                billEntity.z_code = zatca_inv.HttpStatusCode.ToString();
                // Status names are compared lower-cased on both sides. With no matching row,
                // z_status keeps its old value.
                var statusName = zatca_inv.ZatcaStatus.ToLower();

                var status = await _context.z_statuses.FirstOrDefaultAsync(z => z.name.ToLower() == statusName);

                if (status != null)
                    billEntity.z_status = status.id; ;

                // The unit keeps the PIH and ICV of the latest reply; FirstAsync throws if the
                // bill's z_unit_id has no row.
                var z_unit = await _context.z_units.FirstAsync(x=>x.id == billEntity.z_unit_id);
                z_unit.pih = zatca_inv.Pih;
                z_unit.icv = int.Parse(zatca_inv.Icv);

                var random = new Random();

                // The random number keeps two saves of the same bill, date and seller apart in the
                // file name.
                var postfix = "_" + random.Next().ToString();
                var path_folder = xml_path;



                Directory.CreateDirectory(path_folder);
                // Copies files from UploadFiles in the content root into the XML folder on a
                // background task that is not awaited. Its exceptions are only written to the
                // console.
                _ = Task.Run(() =>
                {
                    try
                    {
                        UblInputModel.CopyXmlFiles(@Path.Combine(this._env.ContentRootPath, "UploadFiles/"), path_folder);

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                });
                // The name is bill_id, bill_date and the random postfix, then _CreditNote for
                // returns (is_back "1"), then the seller VAT and _signed.xml. It is appended
                // straight to xml_path, so that setting must already end in a separator.
                var info_xml = path_folder + dt_bill.Rows[0]["bill_id"].ToString()
                    + "_" + dt_bill.Rows[0]["bill_date"]?.ToString()
                    + postfix
                    + (dt_bill.Rows[0]["is_back"].ToString().Equals("1") ? "_CreditNote" : "")
                    + $"_{dt_bill.Rows[0]["tax_no"]}"
                    + "_signed.xml";

                var signedXmlXml = zatca_inv.SignedXml;

                // SignedXml arrives Base64-encoded; it is decoded as UTF-8, normalized and saved
                // indented.
                var injectedDoc = UblNamespaceFixer.NormalizeInvoiceXml(
                    Encoding.UTF8.GetString(Convert.FromBase64String(signedXmlXml))
                );

                XmlPrettyFormatter.SaveFormattedUtf8(injectedDoc, info_xml);

                // Only the file name is stored, with the folder prefix removed.
                billEntity.xml_file = info_xml.Replace(path_folder, "");

                billEntity.curr_price_sar = currencyRate;
                await _context.SaveChangesAsync();
            }
            catch (Exception ex) { 


                Console.WriteLine($"Error:update_bill_info:{ex.Message}:{ex.InnerException}");
                throw;
            }
        }
        /// <summary>
        /// Decodes the Base64 cleared invoice and loads it with whitespace kept. Returns the Base64
        /// text of the attachment in the AdditionalDocumentReference whose ID is QR, or an empty
        /// string when that node is absent. Invalid Base64 or XML throws.
        /// </summary>
        public static string GetQrBase64FromClearedInvoice(string clearedInvoiceBase64)
        {
            byte[] bytes = Convert.FromBase64String(clearedInvoiceBase64);
            string xmlText = Encoding.UTF8.GetString(bytes);

            var xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.LoadXml(xmlText);

            var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var qrNode = xmlDoc.SelectSingleNode("//cac:AdditionalDocumentReference[cbc:ID='QR']/cac:Attachment/cbc:EmbeddedDocumentBinaryObject", nsmgr);
            return qrNode?.InnerText ?? "";
        }


        /// <summary>
        /// Reads the bill header from the first DataTable row and the lines from invoice_item_s.
        /// Returns null on any exception, such as no single active unit for the branch and device,
        /// a qty of zero, or a date in another format.
        /// </summary>
        public async Task<ZatcaInvoiceDto> BuildInvoiceAsync(DataTable dt_bill, invoice_item[] invoice_item_s, CancellationToken ct = default)
        {
            try
            {
                Console.WriteLine($"BuildInvoiceAsync:items:{invoice_item_s.Length}");
                int br_id = int.Parse(dt_bill.Rows[0]["br_id"].ToString());

                var deviceId = PrileRex.App_Code.Auth.DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);
                // SingleAsync throws when no active unit, or more than one, matches this branch
                // and device, which ends in a null result.
                var z_unit = await _db.z_units.SingleAsync(x => x.br_id == br_id && x.is_active == 1 && x.device_id == deviceId, ct);

                // Step 1 generate invoice line inputs
                int line_id = 1;
                var lines = new List<ZatcaInvoiceLineDto>();
                decimal allowance_amount = 0;
                decimal taxExclusiveAmount = 0;
                decimal vatAmount = 0;
                decimal lineExtensionAmount = 0;
                var tax_amount = decimal.Parse(dt_bill.Rows[0]["tax_amount"].ToString());

                foreach (var row in invoice_item_s)
                {

                    // Unit price is the line total divided by quantity, rounded to 6 places, e.g.
                    // total 10 and qty 3 give 3.333333. Line tax and the VAT-inclusive total come
                    // straight from the item.
                    lines.Add(new ZatcaInvoiceLineDto
                    {
                        lineId = line_id.ToString(),
                        itemName = row.name,
                        quantity = row.qty,
                        unitCode = row.unit_code,
                        unitPrice = decimal.Round(row.total / (row.qty), 6),
                        discountAmount = row.disc,
                        taxPercent = row.tax_per,
                        taxCategoryId = row.tax_cat,
                        TaxExemptionReasonCode = row.tax_reason_code,
                        TaxExemptionReason = row.tax_reason_name,
                        lineExtensionAmount = row.total,
                        taxAmount = row.tax,
                        lineTotalWithVat = row.total + row.tax,
                    });
                    // lineExtensionAmount sums gross line totals, while taxExclusiveAmount sums
                    // total minus discount. E.g. lines (100, disc 10, tax 13.5) and (50, disc 0,
                    // tax 7.5) give 150 and 140, VAT 21, allowance 10, and 161 as both
                    // tax-inclusive and payable amount.
                    taxExclusiveAmount += row.total - row.disc;
                    vatAmount += row.tax;
                    allowance_amount += row.disc;

                    lineExtensionAmount += row.total;
                    line_id++;
                }

                // Buyer address fields are sent only when the address validates and the buyer has
                // a VAT number. Otherwise all five are empty strings.
                var verified_add = KsaAddressValidationResult.ValidateKsaAddress(dt_bill.Rows[0]["cus_address"].ToString());
                var isAddressValied = verified_add.IsValid && dt_bill.Rows[0]["cus_vat_no"].ToString().Length>0;
                // build zatca input
                var is_back = int.Parse(dt_bill.Rows[0]["is_back"].ToString());
                // The stored date_time may use a "T" separator. After replacing it, the text must
                // match yyyy-MM-dd HH:mm:ss exactly.
                var dt_parse = DateTime.ParseExact(dt_bill.Rows[0]["date_time"].ToString().Replace("T", " "), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // The invoice type is standard when the buyer VAT number is non-empty, else
                // simplified. Each build makes a new UUID and sends ICV "1" with an empty PIH. The
                // rate comes from GetRate for the bill currency at the invoice time, and the tax
                // currency is fixed to SAR.
                var invoice = new ZatcaInvoiceDto
                {
                    taxpayerId = z_unit.taxer_id ?? 0,
                    egsUnitId = z_unit.egs_id ?? 0,

                    invoiceNo = dt_bill.Rows[0]["bill_id"].ToString(),
                    uuid = Guid.NewGuid().ToString(),
                    invoiceType = dt_bill.Rows[0]["cus_vat_no"].ToString().Length > 0 ? "standard" : "simplified",
                    invoiceDateTime = dt_parse,
                    currencyCode = dt_bill.Rows[0]["curr_code"].ToString(),
                    taxCurrencyCode = "SAR",
                    currencyRate = ( ExternalService.GetRate(_db, dt_bill.Rows[0]["curr_code"].ToString(), dt_parse)),
                    sellerName = dt_bill.Rows[0]["org_name"].ToString(),
                    vatNumber = dt_bill.Rows[0]["tax_no"].ToString(),
                    buyerName = dt_bill.Rows[0]["cus_name"].ToString(),
                    buyerVatNumber = dt_bill.Rows[0]["cus_vat_no"].ToString(),
                    buyerStreet = !isAddressValied ? "":verified_add.StreetName,
                    buyerBuildingNumber = !isAddressValied?"":verified_add.BuildingNumber,
                    buyerDistrict = !isAddressValied ? "": verified_add.District,
                    buyerCity = !isAddressValied ? "" : verified_add.City,
                    buyerPostalCode =!isAddressValied?"": verified_add.PostalCode,
                    buyerCountryCode = "SA",
                    supplyDate = DateOnly.FromDateTime(dt_parse),
                    lineExtensionAmount = lineExtensionAmount,
                    taxExclusiveAmount = taxExclusiveAmount,
                    taxInclusiveAmount = taxExclusiveAmount + vatAmount,
                    payableAmount = taxExclusiveAmount + vatAmount,
                    vatAmount = vatAmount,
                    AllowanceAmount = allowance_amount,
                    qrPlaceholder = "",
                    icv = "1",
                    pihBase64 = "",
                    lines = lines
                };
                // Returns (is_back 1) carry the remarks as the reason and r_bill_id as the
                // original invoice reference.
                if (is_back == 1)
                {
                    invoice.is_back = 1;
                    invoice.reasonText = dt_bill.Rows[0]["remarks"].ToString();
                    invoice.originalInvoiceId = dt_bill.Rows[0]["r_bill_id"].ToString();
                }
                Console.WriteLine($"BuildInvoiceAsync:items:{invoice_item_s.Length}:{invoice.lines.Count}");

                return invoice;
            }catch(Exception ex)
            {
                Console.WriteLine($"Error:BuildInvoiceAsync:{ex.Message}:{ex.InnerException}");

                return null;
            }
        }


        /// <summary>
        /// Used for token refresh in the wrappers and for the login retries.
        /// </summary>
        private readonly AuthClientService _authClientService;

        /// <summary>
        /// Sends with the session token. On 401 it asks the auth service to refresh and, if that
        /// succeeds, disposes the first reply and resends once. A failed refresh returns the 401
        /// response to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string url)
        {
            var response = await SendWithAccessTokenAsync(client => _http.GetAsync(url));

            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                return response;
            }

            var refreshed = await _authClientService.RefreshAsync();
            if (!refreshed)
            {
                return response;
            }

            response.Dispose();
            return await SendWithAccessTokenAsync(client => _http.GetAsync(url));
        }

        /// <summary>
        /// Applies the same single refresh-and-retry as GetAsync to a JSON POST; the token is read
        /// again from the session for the retry.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsJsonAsync<T>(string url, T data, CancellationToken ct = default)
        {
            var response = await SendWithAccessTokenAsync(client => _http.PostAsJsonAsync(url, data));

            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                return response;
            }

            var refreshed = await _authClientService.RefreshAsync();
            if (!refreshed)
            {
                return response;
            }

            response.Dispose();
            return await SendWithAccessTokenAsync(client => client.PostAsJsonAsync(url, data));
        }

        /// <summary>
        /// Sets the bearer header only when the session holds a non-blank token. With none,
        /// whatever header the shared client already had is sent.
        /// </summary>
        private async Task<HttpResponseMessage> SendWithAccessTokenAsync(Func<HttpClient, Task<HttpResponseMessage>> action)
        {
            var accessToken = SessionHelper.GetSessionValue("access_token");
            if (!string.IsNullOrWhiteSpace(accessToken))
            {
                _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            var response = await action(_http);
            return response;
        }


        /// <summary>
        /// A body that is itself a JSON string, e.g. "{\"status\":400}", is unwrapped and parsed a
        /// second time. Empty input or any parse failure gives null.
        /// </summary>
        public static ApiError? ParseBackendError(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return null;

            try
            {
                using var doc = JsonDocument.Parse(input);
                var root = doc.RootElement;

                // A JSON string holds the error object; otherwise the input is the object itself
                var inner = root.ValueKind == JsonValueKind.String ? root.GetString() ?? "" : input;
                var result = JsonSerializer.Deserialize<ApiError>(inner, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                // Deserialize gives null only for a JSON null, which becomes a generic status 500
                // error carrying the text as its detail.
                return result ?? new ApiError { title = "Error", status = 500, detail = inner };
            }
            catch (Exception ex)
            {

                Console.WriteLine($"Error:ParseBackendError:{ex.Message}:{ex.InnerException}");
                return null;
            }
        }
    }
}
