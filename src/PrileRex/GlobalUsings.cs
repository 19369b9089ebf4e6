global using PrileRex.Models_web;
