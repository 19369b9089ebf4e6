// The one-field JSON wrapper that DeployProxyController.Start answers with (`new DataAnswer<bool>(true)` gives {"data":true}).
namespace PrileRex.Models_web
{
    public class DataAnswer<T>(T data)
    {
        public T data { get; } = data;
    }
}
