using Microsoft.AspNetCore.Razor.Hosting;

// The acquisition list's view is compiled already (AspNetCoreGeneratedDocument.Pages_AcquisitionListPage):
// it joins the other pages of this folder under the pages' root directory.
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Pages_AcquisitionListPage), "mvc.1.0.razor-page", "/src/Pages/AcquisitionListPage.cshtml")]
