/*
 * Login for the support app, with the same signature as IUserService.HandleLogin.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface.SupportApp;

public interface ISystemUserService
{
    ExecutionResult HandleLogin(LoginRequest request);
}
