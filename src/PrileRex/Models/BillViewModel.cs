/*
 * Flat view of a bill that mixes header fields, the fields of one line (item, unit, qty, costs,
 * branches), display names beside their ids, and e-invoice fields prefixed z_. Most values are
 * nullable, so an unset field is null rather than zero. The model also carries a bills3 entity and
 * a bill entity from the database models next to their copied fields.
 */
using System.ComponentModel.DataAnnotations.Schema;
using PrileRex.Models_db;

namespace PrileRex.Models;

public class BillViewModel
{
    //bill
    public int id { get; set; }
    public int? comp_id { get; set; }
    public int? user_id { get; set; }
    public int? r_user_id { get; set; }
    public string tr_name { get; set; }
    public int? tr_type { get; set; }
    public DateOnly? date_ { get; set; }

    /// <summary>
    /// When Entity Framework maps this class, the column is decimal(29, 5): up to 29 digits, 5 of
    /// them after the point. The same setting repeats on each money field below.
    /// </summary>
    [Column(TypeName = "decimal(29, 5)")]
    public decimal? amount { get; set; }

    public int? cus_id { get; set; }
    public int? bill_no2 { get; set; }
    public int? b_tr_id { get; set; }
    public string cus_name { get; set; }
    public string cash_name { get; set; }
    public int? cash_id { get; set; }
    public int? discount_id { get; set; }
    public int? cost_id { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? d_val { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? d_amount { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? tax_amount { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? cost2 { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? paid_amount { get; set; }

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? curr_price { get; set; }

    public string cc_cus_name { get; set; }
    public int? cc_cus_id { get; set; }
    public string bill_type_name { get; set; }
    public int? bill_type { get; set; }
    public string br_name { get; set; }
    public int? br_id { get; set; }
    public int? to_br_id { get; set; }
    public string curr_name { get; set; }
    public int? curr_id { get; set; }
    public int? is_back { get; set; }
    public int? def_tax_id { get; set; }
    public int? adj_id { get; set; }
    public string remarks { get; set; }
    public string adj_name { get; set; }
    public int? adj2_id { get; set; }
    public string to_br_name { get; set; }
    

    [Column(TypeName = "decimal(29, 5)")]
    public decimal? net_total => tr_type is (7 or 8 or 9) ? amount - tax_amount - 0 : amount - tax_amount - cost2;

    public int? item_id { get; set; }
    public int? unit_id { get; set; }
    public int? base_unit { get; set; }
    public decimal? u_val { get; set; }
    public decimal? qty { get; set; }
    public decimal? cost1 { get; set; }
    public decimal? cost3 { get; set; }
    public decimal? cost_t { get; set; }
    public int? cost1_id { get; set; }
    public int? cost2_id { get; set; }
    public int? cost3_id { get; set; }
    public int? br_id1 { get; set; }
    public int? br_id2 { get; set; }
    public int? br_id3 { get; set; }
    public int? order_id { get; set; }
    public int? status { get; set; }
    public decimal? qty_p { get; set; }
    public decimal? qty_t { get; set; }
    public int? no_211 { get; set; }
    public int? no_4 { get; set; }
    public int? tran_status { get; set; }

    public string item_name { get; set; }
    public string unit_name { get; set; }
    public string status_name { get; set; }
    public string adj_no { get; set; }
    /// <summary>
    /// bills3_41 and bills_4 hold whole entities, while bills3_41_unit_name and bills3_41_bill_no2
    /// keep two of their values as plain fields.
    /// </summary>
    public bills3 bills3_41 { get; set; }
    public string bills3_41_unit_name { get; set; }
    public int? bills3_41_bill_no2 { get; set; }

    public bill bills_4 { get; set; }
    public decimal? factor_qty { get; set; }
    public int? orders_cnt { get; set; }
    public int? f_inv_no { get; set; }
    public int? t_inv_no { get; set; }
    public int? curr_mod { get; set; }
    /// <summary>
    /// confirm_flag starts at 0 and cus_vat_no starts as "", unlike the other fields, which start
    /// null.
    /// </summary>
    public int? confirm_flag { get; set; } = 0 ;
    public int? id2 { get; set; }
    public string param2 { get; set; }
    public string xml_file { get; set; }
    public string qr { get; set; }
    public string cus_vat_no { get; set; } = "" ;
    public string z_status_name { get; set; }
    public string z_reply { get; set; }
    public int? z_user_id { get; set; }
    public int? z_unit_id { get; set; }
    public int? z_status { get; set; }
    public string z_code { get; set; }

    
}
