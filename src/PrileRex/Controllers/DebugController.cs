/*
 * Declares a controller that receives the database context through its primary constructor, keeps
 * it in a field, and defines no actions.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Channels;
using System.Web;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models;
using PrileRex.Models_db;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
namespace PrileRex.Controllers;

public class DebugController(dbcontext context) : Controller
{
    private readonly dbcontext _context = context;
}
