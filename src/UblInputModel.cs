/*
 * Gathers one bill's data for an XML invoice. The constructor reads the bill row by id, then uses
 * its company id and tr_type to fetch the detail row and line items through DB.fun. It also reads
 * two system settings, an XML template and the lines of a VAT config file. It copies the detail
 * row's values into public properties and works out the amount before tax. Any failure is logged
 * and rethrown. A separate static helper copies top-level .xml files between folders. The
 * transform subclass only passes calls through to the base C14N transform.
 */
using PrileRex.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Extensions.Primitives;
using mohaseb;

/// <summary>
/// Both overrides only call the base, so this transform acts exactly like XmlDsigC14NTransform.
/// </summary>
public class XmlDsigC14N11Transform : System.Security.Cryptography.Xml.XmlDsigC14NTransform
{
    public XmlDsigC14N11Transform()
    {
    }

    public override void LoadInput(object obj)
    {
        base.LoadInput(obj);
    }

    public override object GetOutput()
    {
        return base.GetOutput();
    }
}

public class UblInputModel
{
    //=================================read parameters from db ==============================

    //---------------------------- read bill info parameters
    private DataTable bill_info { get; set; }
    //---------------------------- read bill xe&xe_item parameters
    public DataTable dt { get; set; }
    public string prev_hash_invoice_base64 { get; set; }
    //------------------------------company paramerers
    public string comp_name { get; set; }
    public string comp_tax_no { get; set; }
    //------------------------------ bill paramerers
    public string bill_date { get; set; }
    public string bill_time { get; set; }
    public string uuid { get; set; }
    public string curr_doc { get; set; }
    public string uuid2 { get; set; }
    //------------------------------vat paramerers
    public List<string> vat_conf { get; set; }
    //------------------------------customaer paramerers
    public string cus_id { get; set; }
    public string cus_name { get; set; }
    //------------------------------total paramerers
    public decimal disc_amount { get; set; }
    public decimal tax_amount { get; set; }
    public decimal tax_per { get; set; }
    public decimal bill_amount { get; set; }
    //------------------------------item paramerers
    public invoice_item[] items_ { get; set; }

    //---------------------------------------Load data function or constractor--------
    public UblInputModel(DB.fun f_, int bill_id)
    {
        try
        {
            f = f_;
            // Rows[0] throws if no bill has this id; the catch below logs that and rethrows.
            // date_2 is the date cast to text by the query.
            bill_info = f.Get_Data("select a.*,a.date_::text date_2 from bills a where a.id='" + bill_id + "'");
            // dt row 0 supplies the company, customer, time and totals read below.
            dt = f.get_bill_info_qr(bill_info.Rows[0]["comp_id"].ToString(), bill_id.ToString(), bill_info.Rows[0]["tr_type"].ToString());
            prev_hash_invoice_base64 = f.get_sys_conf("20");
            uuid2 = f.get_sys_conf("201");
            items_ = f.get_bill_info_items(bill_info.Rows[0]["comp_id"].ToString(), bill_id.ToString(), bill_info.Rows[0]["tr_type"].ToString());
            // xml_ext already exists here because property initializers run before the constructor
            // body.
            xml_ext.Load(Path.Combine(EnvironmentHelper._env.ContentRootPath, "conf", "sample_ext.xml"));
            comp_name = dt.Rows[0]["comp_name"].ToString();
            comp_tax_no = dt.Rows[0]["tax_no"].ToString();
            bill_date = bill_info.Rows[0]["date_2"].ToString();
            bill_time = dt.Rows[0]["time_"].ToString();
            // A fresh GUID is made on each construction, so two models of the same bill get
            // different values.
            uuid = System.Guid.NewGuid().ToString();
            curr_doc = "SAR";
            //vat_conf file
            vat_conf = File.ReadAllLines(Path.Combine(EnvironmentHelper._env.ContentRootPath, "conf", "vat_config.txt")).ToList();
            //value customer
            cus_id = dt.Rows[0]["cus_id"].ToString();
            cus_name = dt.Rows[0]["cus_name"].ToString();
            //value total
            disc_amount = decimal.Parse(dt.Rows[0]["d_amount"].ToString());
            tax_amount = decimal.Parse(dt.Rows[0]["tax_amount"].ToString());
            tax_per = decimal.Parse(dt.Rows[0]["tax_per"].ToString());
            // Total minus tax plus discount: with tot_amount 115, tax_amount 15 and d_amount 10,
            // this gives 110.
            bill_amount = decimal.Parse(dt.Rows[0]["tot_amount"].ToString()) - decimal.Parse(dt.Rows[0]["tax_amount"].ToString()) + decimal.Parse(dt.Rows[0]["d_amount"].ToString());
            path_folder = Path.Combine(EnvironmentHelper._env.ContentRootPath, $"UploadFiles/");
        }
        catch (Exception ex)
        {

            Console.WriteLine($"Error:create_ubl:{ex.Message}:{ex.InnerException}");
            // A bare throw keeps the original stack trace for the caller.
            throw;
        }

    }
    public XmlDocument xml_ext { get; set; } = new XmlDocument();

    // Copies the XML files of one folder into another (the archive), leaving the folder alone when both are the same.
    public static void CopyXmlFiles(string srcDir, string dstDir)
    {
        // Backslashes become the platform separator before the path is made absolute, so
        // Windows-style paths also resolve on other systems.
        srcDir = Path.GetFullPath(srcDir.Replace('\\', Path.DirectorySeparatorChar));
        dstDir = Path.GetFullPath(dstDir.Replace('\\', Path.DirectorySeparatorChar));
        // Trailing separators are trimmed so "a/" and "a" count as the same folder. A missing
        // source folder returns without copying.
        if (!Directory.Exists(srcDir) || srcDir.TrimEnd(Path.DirectorySeparatorChar) == dstDir.TrimEnd(Path.DirectorySeparatorChar)) return;
        Directory.CreateDirectory(dstDir);
        // Only .xml files directly in the source folder are copied, and files of the same name in
        // the destination are overwritten.
        foreach (var file in Directory.GetFiles(srcDir, "*.xml"))
            File.Copy(file, Path.Combine(dstDir, Path.GetFileName(file)), true);
    }
    public string path_folder { get; set; }
    public DB.fun f { get; set; }
}
