/*
 * Holds the settings for one DevExtreme data grid: controller and action names, the key field, a
 * column list, toolbar buttons and summary strings, with defaults on most of them. Columns are
 * kept as DataGridColumnConfig objects. ColumnsJson turns them into a JSON string of
 * DataGridColumnDto objects and copies only part of each column's settings.
 */
using DevExtreme.AspNet.Mvc;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using PrileRex.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using static Microsoft.EntityFrameworkCore.DbLoggerCategory;

namespace PrileRex.Models
{
    public class DataGridComponentModel
    {
        public String GridId { get; set; } = "gridContainer";

        public String Controller { get; set; }
        public String LoadAction { get; set; }
        public String UpdateAction { get; set; }
        public String InsertAction { get; set; }
        public String DeleteAction { get; set; }

        public String Key { get; set; }
        public List<DataGridColumnConfig> Columns { get; set; }

        public string? OnRowDblClickJsFunction { get; set; }
        /// <summary>
        /// The value is rebuilt on every read by projecting each column and serializing the result
        /// with System.Text.Json. It throws ArgumentNullException when Columns is null and gives
        /// "[]" for an empty list. DataType is cast to int, so the JSON holds the enum's number,
        /// not its name. AllowEditing, sum_item, group_index, P_Caption, the lookup fields and
        /// cell_template are not copied.
        /// </summary>
        public string ColumnsJson => JsonSerializer.Serialize(
            Columns.Select(c => new DataGridColumnDto
            {
                DataField = c.DataField,
                Caption = c.Caption,
                DataType = (int)c.DataType,
                Format=c.Format,
                Visible=c.Visible,
                print_num=c.print_num
            })
        );
        public bool EnableEditing { get; set; } = false;

        public String CustomSummary { get; set; } = null;
        public String CustomSummary_net { get; set; } = null;
        public String CustomSummary_out { get; set; } = null;

        public List<DataGridToolbarButton> ToolbarButtons { get; set; }=new List<DataGridToolbarButton>();
        
        /// <summary>
        /// Nullable, yet it starts at 0 rather than null.
        /// </summary>
        public int? tr_type { get; set; } = 0;

    }

    public class DataGridColumnConfig
    {
        public String DataField { get; set; }
        public String Caption { get; set; }
        public String P_Caption { get; set; }
        public String Format { get; set; } = "";
        public GridColumnDataType DataType { get; set; }
        public Boolean Visible { get; set; } = true;

        public Boolean AllowEditing { get; set; } = true;
        public Boolean print_num { get; set; } = false;
        public Boolean sum_item { get; set; } = false;
        public int group_index { get; set; } = -1;

        public string lookup_controller { get; set; } = "";
        public string lookup_loadAction { get; set; } = "";

        public string cell_template { get; set; } = "";
    }



public class DataGridToolbarButton
{
    public string Text { get; set; }
    public string OnClickJsFunction { get; set; }
}


}
