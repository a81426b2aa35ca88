using CommunityToolkit.Mvvm.ComponentModel;
using log4net;
using Newtonsoft.Json;

namespace SollaTro.Core.Dto.Content;

/// <summary>
/// Base of every DTO: change notification and the same exception logging as BaseService.
/// </summary>
public class Base : ObservableObject
{
    protected ILog logger = LogManager.GetLogger(typeof(Base));

    protected void LogException(Exception ex)
    {
        try
        {
            logger.Error(JsonConvert.SerializeObject(ex));
        }
        catch
        {
            logger.Error(ex.Message);
        }
    }
}
