using System.Security.Cryptography;

namespace TalbeMex.Core;

/// <summary>
/// The password of a machine's remote (RDP) account.
/// </summary>
public static class MachineRemotePassword
{
    private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
    private const string Lower = "abcdefghijkmnopqrstuvwxyz";
    private const string Digits = "23456789";

    /// <summary>
    /// Gives a machine with a blank password a new random one; a set password is kept.
    /// </summary>
    public static void Ensure(Machine machine)
    {
        ArgumentNullException.ThrowIfNull(machine);
        if (string.IsNullOrWhiteSpace(machine.RemotePassword))
        {
            machine.RemotePassword = Generate();
        }
    }

    /// <summary>
    /// Sixteen characters with at least one upper-case letter, one lower-case letter and one digit,
    /// as Windows password complexity asks.
    /// </summary>
    public static string Generate(int length = 16)
    {
        const string all = Upper + Lower + Digits;
        var chars = new char[length];
        chars[0] = Upper[RandomNumberGenerator.GetInt32(Upper.Length)];
        chars[1] = Lower[RandomNumberGenerator.GetInt32(Lower.Length)];
        chars[2] = Digits[RandomNumberGenerator.GetInt32(Digits.Length)];
        for (var i = 3; i < length; i++) chars[i] = all[RandomNumberGenerator.GetInt32(all.Length)];
        RandomNumberGenerator.Shuffle(chars.AsSpan());
        return new string(chars);
    }
}
