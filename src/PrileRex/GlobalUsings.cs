global using PrileRex.Models_web;
global using PermissionResult = PrileRex.Services.PagePermissionResult;
