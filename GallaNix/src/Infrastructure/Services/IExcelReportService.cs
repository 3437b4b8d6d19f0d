
namespace GallaNix.Infrastructure.Services
{
    public interface IExcelReportService
    {
        string GenerateExcelFile(ExcelReportService.ExcelReportCriteria criteria);
    }
}
