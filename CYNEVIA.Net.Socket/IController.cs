namespace CYNEVIA.Net.Socket
{
    /// <summary>
    /// 控制器标记接口：HttpServer.LoadHandler 创建每个实现类，其公共方法按名称响应 GET 请求
    /// </summary>
    public interface IController
    {
    }
}
