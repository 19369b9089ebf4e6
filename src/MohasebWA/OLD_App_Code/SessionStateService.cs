/*
 * Plain holder pairing a user id string with a DataTable of pages; it has only settable properties
 * and no behaviour, so whoever creates it must fill both.
 */
using PrileRex.Models_db;
using System.Data;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json.Linq;
using PrileRex.Services;

namespace MohasebWA.OLD_App_Code
{
    public class SessionStateService
    {
        public SessionStateService()
        {
        }

        public string UserId { get; set; }

        public DataTable Pages { get; set; }
    }
}
