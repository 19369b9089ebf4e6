// The one-field JSON wrapper that DeployProxyController.Start answers with (`new ay<bool>(true)` gives {"data":true}).
namespace PrileRex.Models_web
{
    public class ay<T>(T data)
    {
        public T data { get; } = data;
    }
}
