/*
 * Form model of a document with p_ prefixed fields. It carries both p_id and new_p_id, two amounts
 * and a currency price, plus names beside their ids for currency, cash, customer and pay type.
 * Every field is nullable. p_date is a DateOnly, and bill_id links the document to a bill.
 */
namespace PrileRex.Models;

public class DocViewModel
{
    public int? p_id {get; set;}
    public int? new_p_id {get; set;}
    public int? comp_id {get; set;}
    public int? user_id {get; set;}
    public int? r_user_id {get; set;}
    public DateOnly? p_date {get; set;}
    public decimal? p_amount {get; set;}
    public decimal? p_amount2 {get; set;}
    public decimal? p_curr_price {get; set;}
    public string? p_remarks {get; set;}
    public string? curr_name {get; set;}
    public int? p_curr_id {get; set;}
    public string? cash_name {get; set;}
    public int? cash_id {get; set;}
    public string? doc_type {get; set;}
    public int? p_ref_no {get; set;}
    public int? max_id {get; set;}
    public int? tr_type {get; set;}
    public string? cc_cus_name {get; set;}
    public int? p_cc_cus_id {get; set;}
    public string? pay_type {get; set;}
    public int? pay_id {get; set;}
    public int? bill_id {get; set;}
}
