using System.Linq.Expressions;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Models_db;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.EntityFrameworkCore;
using X.PagedList;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Serialization;
using mohaseb;
namespace PrileRex.Controllers;
public partial class BillsController : ControlBase
{
}
