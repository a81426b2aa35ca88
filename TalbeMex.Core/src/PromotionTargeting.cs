namespace TalbeMex.Core;

/// <summary>
/// 한 개 필드에 대한 분류 대상. Exclude=false 이면 화이트리스트(Values 에 포함된 값만 허용),
/// Exclude=true 이면 블랙리스트(Values 에 포함된 값은 제외).
/// Values 가 비어 있으면 어떤 값이든 허용된다.
/// </summary>
public sealed record PromotionTarget<T>(bool Exclude, IReadOnlyList<T> Values)
{
    public static PromotionTarget<T> Any { get; } = new(false, []);

    public bool Allows(T value, IEqualityComparer<T>? comparer = null)
    {
        // A null value passes even when Exclude is true, so a blacklist never rejects a missing
        // fact.
        if (Values.Count == 0 || value is null)
        {
            return true;
        }

        bool member = Values.Contains(value, comparer ?? EqualityComparer<T>.Default);
        // Membership is flipped by Exclude: listed values pass a whitelist and fail a blacklist.
        return member != Exclude;
    }
}

public static class PromotionPlatforms
{
    public const int Ios = 1;
    public const int Android = 2;
    public const int Web = 3;
    public const int Desktop = 4;

    // Web·Desktop 은 PromotionPlatform 과 로그인 화면의 구분이 다르다.
    // PC 웹은 PP=3·LP=5, 네이티브 데스크톱은 PP=4·LP=6 이다.
    public static int? FromPlacement(int placementId) => placementId switch
    {
        Ios or Android or Web or Desktop => placementId,
        5 => Web,
        6 => Desktop,
        _ => null,
    };

    /// <summary>
    /// Only Web and Desktop have their own login-screen code; Ios, Android and unknown ids give
    /// null.
    /// </summary>
    public static int? ToLoginPlacement(int platformId) => platformId switch
    {
        Web => 5,
        Desktop => 6,
        _ => null,
    };

    /// <summary>
    /// Lists only platform codes, never the login-screen codes 5 and 6.
    /// </summary>
    public static IReadOnlyList<int> All { get; } = [Ios, Android, Web, Desktop];
}

/// <summary>
/// 분류를 평가할 때 필요한 호출자 측 사실들.
/// </summary>
public sealed record PromotionContext(
    DateTime Today,
    string? UserId = null,
    int PartnerId = 0,
    string? CountryCode = null,
    int? PaymentMethodId = null,
    int? PlatformId = null,
    decimal? Amount = null,
    IReadOnlyCollection<int>? GroupIds = null,
    decimal? HoursSinceSignup = null,
    bool? HasRecharged = null);
