/*
 * Routes admin operations (documents, MAC address lookup, token refresh, user info) to one
 * AdminService built in the constructor. Every public method takes the same two steps: it puts a
 * fresh CancellationTokenSource on the request, then passes the request on and returns the
 * service's ExecutionResult as is. Nothing here checks the result, catches exceptions or cancels
 * the source.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business;


public class AdminManager
{
    private readonly IAdminService adminService;
    public AdminManager()
    {
        // AdminService is constructed directly, one per manager instance.
        adminService = new AdminService();
    }
    public ExecutionResult FindDocument(FindDocumentRequest request)
    {
        // This overwrites any source the caller already set, so every call starts with an
        // uncancelled token. A null request throws here, before the service is reached.
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.FindDocument(request);
    }

    public ExecutionResult DeleteDocument(DeleteDocumentRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.DeleteDocument(request);
    }

    public ExecutionResult CheckExistDocument(CheckExistDocumentRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.CheckExistDocument(request);
    }

    public ExecutionResult CreateDocument(CreateDocumentRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.CreateDocument(request);
    }

    public ExecutionResult UpdateDocument(UpdateDocumentRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.UpdateDocument(request);
    }

    public ExecutionResult GetAllDocument(GetAllDocumentRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.GetAllDocument(request);
    }

    /// <summary>
    /// The assignment compiles on a plain BaseRequest, which shows that CancellationToken is a
    /// member of BaseRequest itself.
    /// </summary>
    public ExecutionResult GetValidMacAddress(BaseRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.GetValidMacAddress(request);
    }

    public ExecutionResult RefreshToken(RefreshTokenRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.RefreshToken(request);
    }

    public ExecutionResult UpdateUserInfo(UpdateUserInfoSupportRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.UpdateUserInfo(request);
    }

    public ExecutionResult UserInformation(UserInformationRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return adminService.UserInformation(request);
    }
}
