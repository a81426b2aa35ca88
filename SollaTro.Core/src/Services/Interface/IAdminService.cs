using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using System.Collections.Generic;

namespace SollaTro.Core.Services.Interface;
public interface IAdminService
{
    /// <summary>
    /// Get User Info
    /// </summary>
    /// <param name="request">Seq, InfoToken</param>
    /// <returns>UserInfo</returns>
    public ExecutionResult UserInformation(UserInformationRequest request);

    /// <summary>
    /// Update profile
    /// </summary>
    /// <param name="request">Seq, InfoToken, Email</param>
    /// <returns>True/False</returns>
    public ExecutionResult UpdateUserInfo(UpdateUserInfoSupportRequest request);

    /// <summary>
    /// Refresh Token
    /// </summary>
    /// <param name="request">Seq,Email, RefreshToken</param>
    /// <returns>New AccessToken</returns>
    public ExecutionResult RefreshToken(RefreshTokenRequest request);

    /// <summary>
    /// Get List Valid MacAddress
    /// </summary>
    /// <param name="request">Seq, InfoToken</param>
    /// <returns>List MacAddress</returns>
    public ExecutionResult GetValidMacAddress(BaseRequest request);

    /// <summary>
    /// Support-panel document operations; each returns an ExecutionResult.
    /// </summary>
    public ExecutionResult GetAllDocument(GetAllDocumentRequest request);

    public ExecutionResult UpdateDocument(UpdateDocumentRequest request);

    public ExecutionResult CreateDocument(CreateDocumentRequest request);

    /// <summary>
    /// Lets the caller check for an existing document before creating one.
    /// </summary>
    public ExecutionResult CheckExistDocument(CheckExistDocumentRequest request);

    public ExecutionResult DeleteDocument(DeleteDocumentRequest request);
    
    public ExecutionResult FindDocument(FindDocumentRequest request);

}
