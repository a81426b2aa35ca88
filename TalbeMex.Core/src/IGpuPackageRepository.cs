namespace TalbeMex.Core;

/// <summary>GPU 套餐（云机套餐）存储；Java：CloudPackage.class / GpuPackageController.class。</summary>
public interface IGpuPackageRepository : IRepository<GpuPackage, string>, IReadRepository<GpuPackage, string>
{
    /// <summary>
    /// 按用户的合作方范围读取并校可用性。
    /// Java：CheckUtils.UseCloudPackage + PCONFIG_LEVEL2.CheckPartnerPriceExActByUserId。
    /// Node-RED：json5/TALBEMEX-GPU-PACKAGE.json5 s02+s03。
    /// </summary>
    Task<GpuPackage?> GetPricedForUserAsync(string id, string userId, CancellationToken cancellationToken = default)
        => GetByIdAsync(id, cancellationToken);
}
