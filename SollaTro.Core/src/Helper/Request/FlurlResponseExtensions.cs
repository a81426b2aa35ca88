using Flurl.Http;

namespace SollaTro.Core.Helper.Request
{
    /// <summary>
    /// ReceiveJson on a response already received, for callers that wait for the response first.
    /// </summary>
    public static class FlurlResponseExtensions
    {
        public static Task<T> ReceiveJson<T>(this IFlurlResponse response)
        {
            return response.GetJsonAsync<T>();
        }
    }
}
