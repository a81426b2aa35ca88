/*
 * Resolves the service endpoints the desktop client talks to, and holds its fixed app code,
 * platform id and installer download links. The API and SFTP hosts first take an explicit override
 * variable. Otherwise the API, SFTP and NATS endpoints each pick a host from API_MODE: BETA
 * selects the beta domain, and any other value, including unset, selects production. Nothing is
 * cached, so every property read consults the environment again and picks up changes on the next
 * access.
 */
namespace SollaTro.Core.Constants.Requests;

using SollaTro.Core.Enums.App;

using System;

public class talbeMexHost
{
    public static string AppDesktopApi
    {
        get
        {
            string envVar = Environment.GetEnvironmentVariable("APPDESKTOP_API");
            if (!string.IsNullOrWhiteSpace(envVar))
            {
                return envVar.Trim().TrimEnd('/');
            }

            string host = Environment.GetEnvironmentVariable("API_MODE");

            // The match is exact and case-sensitive, so "beta" in lowercase falls to the default
            // branch and yields the production host.
            string mode = host switch
            {
                "PRODUCTION" => "https://api.service.example",
                "BETA" => "https://api.beta.example",
                _ => "https://api.service.example"
            };

            return mode;
        }
    }

    public const AppCode APP_CODE = AppCode.TALBEMEX_GPU;
    public const int PlatformId = 4;

    public const string UpdateDebLinux = "https://downloads.service.example/talbeMexGPU/Linux/talbeMexGPU_Linux.deb";
    public const string UpdateDmgMacArm64 = "https://downloads.service.example/talbeMexGPU/Mac/talbeMexGPU_MacOS_arm64.dmg";
    public const string UpdateDmgMacX64 = "https://downloads.service.example/talbeMexGPU/Mac/talbeMexGPU_MacOS_x64.dmg";

    public static string Sftp
    {
        get
        {
            // An explicit SFTP_HOST value overrides API_MODE. Unknown modes fall back to
            // production.
            string envVar = Environment.GetEnvironmentVariable("SFTP_HOST");
            if (!string.IsNullOrWhiteSpace(envVar))
            {
                // Only whitespace is trimmed here, so any scheme, path or port written into
                // SFTP_HOST is returned as written.
                return envVar.Trim();
            }

            string host = Environment.GetEnvironmentVariable("API_MODE");

            string domain = host switch
            {
                "PRODUCTION" => "sftp.service.example",
                "BETA" => "sftp.beta.example",
                _ => "sftp.service.example"
            };

            return domain;
        }
    }
    /// <summary>
    /// 22 unless SFTP_PORT holds a valid port number.
    /// </summary>
    public static int Sftp_port
        => int.TryParse(Environment.GetEnvironmentVariable("SFTP_PORT"), out var port) && port is > 0 and < 65536 ? port : 22;

    public static string NatsUrl
    {
        get
        {
            string host = Environment.GetEnvironmentVariable("API_MODE");

            string domain = host switch
            {
                "PRODUCTION" => "signal.service.example",
                "BETA" => "signal.beta.example",
                _ => "signal.service.example"
            };

            // NATS has no override variable; only the host varies with API_MODE, while the scheme
            // and port 4222 are fixed.
            return $"nats://{domain}:4222";
        }
    }

    public const string AppSupportApi_LiveChat = "";
    public const string AppSupportApi_Login = "";
    public const string AppSupportApi_Ticket = "";
    public const string AppSupportApi_SuperAdmin_GetAvatar = "";

    public const string Kafka_url = "";
    public const string Kafka_topic = "";
}
