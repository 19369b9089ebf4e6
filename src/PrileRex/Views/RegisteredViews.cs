// Registers each compiled view of src/AspNetCoreGeneratedDocument under its path (Views_Opening_Index and
// Views_Reports_report_partial carry their own attribute).
using Microsoft.AspNetCore.Razor.Hosting;

[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared_Components_Breadcrumb_Breadcrumb), "mvc.1.0.view", "/Views/Shared/Components/Breadcrumb/Breadcrumb.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Bills2_Edit), "mvc.1.0.view", "/Views/Bills2/Edit.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Currency_Index), "mvc.1.0.view", "/Views/Currency/Index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Units_Index), "mvc.1.0.view", "/Views/Units/Index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Users_Index), "mvc.1.0.view", "/Views/Users/Index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared_Components_PopupAddItemType_PopupAddItemType), "mvc.1.0.view", "/Views/Shared/Components/PopupAddItemType/PopupAddItemType.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Reports_customer_details_list), "mvc.1.0.view", "/Views/Reports/customer_details_list.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared_Components_TopButton_TopButton), "mvc.1.0.view", "/Views/Shared/Components/TopButton/TopButton.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Bills3_Edit), "mvc.1.0.view", "/Views/Bills3/Edit.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Bills_Edit), "mvc.1.0.view", "/Views/Bills/Edit.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Docs_Edit), "mvc.1.0.view", "/Views/Docs/Edit.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Items__ItemsGrid), "mvc.1.0.view", "/Views/Items/_ItemsGrid.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Users_activation), "mvc.1.0.view", "/Views/Users/activation.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Reports_balance_sheet), "mvc.1.0.view", "/Views/Reports/balance_sheet.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_ZatcaSettings_index), "mvc.1.0.view", "/Views/ZatcaSettings/index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Reports_items_balance), "mvc.1.0.view", "/Views/Reports/items_balance.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Reports_others_reports), "mvc.1.0.view", "/Views/Reports/others_reports.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Users_settings), "mvc.1.0.view", "/Views/Users/settings.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Reports_trail_balance), "mvc.1.0.view", "/Views/Reports/trail_balance.cshtml")]
