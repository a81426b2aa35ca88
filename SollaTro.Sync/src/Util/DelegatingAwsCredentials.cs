using System;
using Amazon.Runtime;

namespace SollaTro.Sync.Util;

/// <summary>
/// Resolves a fresh <see cref="ImmutableCredentials"/> on every signed request, so rotating
/// STS tokens can be used without recreating the S3 client.
/// </summary>
public sealed class DelegatingAwsCredentials : AWSCredentials
{
    private readonly Func<ImmutableCredentials> _current;

    public DelegatingAwsCredentials(Func<ImmutableCredentials> current)
    {
        _current = current;
    }

    /// <summary>
    /// Nothing is cached here. Every call runs the delegate again, so new keys apply from the next
    /// request.
    /// </summary>
    public override ImmutableCredentials GetCredentials() => _current();
}
