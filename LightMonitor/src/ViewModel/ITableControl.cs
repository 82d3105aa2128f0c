namespace LightMonitor.ViewModel
{
/// <summary>
/// 表信息基类
/// </summary>
    public interface ITableControl
    {
        string TableName { get; set; }
    }
}
