/*
 * Supplies the logger, a static token string and exception logging shared by the services that
 * derive from it.
 */
using SollaTro.Core.Http;
using log4net;
using Newtonsoft.Json;

namespace SollaTro.Core.Services;

public class BaseService
{
    protected ILog logger = LogManager.GetLogger(typeof(BaseService));
    public static string AuthAccessToken = string.Empty;

    public BaseService()
    {
    }

    /// <summary>
    /// Runs once before the first derived service is constructed, so Flurl is configured before its
    /// first call.
    /// </summary>
    static BaseService()
    {
        // Ensure V2 Flurl adapter is configured before any service is used
        V2FlurlAdapter.EnsureConfigured();
    }

    protected void LogException(Exception ex)
    {
        try
        {
            logger.Error(JsonConvert.SerializeObject(ex));
        }
        catch
        {
            // Reached only if serializing the exception throws; then just its message is logged.
            logger.Error(ex.Message);
        }
    }
}
