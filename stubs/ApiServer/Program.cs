// Plain stand-in for the SollaTro backend, a sign-in, billing and machine-commanding server that is not
// rebuilt here. It is an ASP.NET Core minimal API on 127.0.0.1 that keeps its state in memory and answers
// only the routes the desktop client's jobs call. Every reply is the v2 envelope that 001's
// EncryptionHelper reads: {"success":bool,"data":...,"error":{"code","message"}|null,"apiVersion":"2"}.
// Balances start at 0 (unpaid). Only a test's own call to a /_test/ route changes a balance, creates a
// notification, turns two-factor on or adds a login banner.
// Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
// Settings (environment or --NAME=value): ASPNETCORE_URLS or --urls (default http://127.0.0.1:5080),
// NATS_URL (default nats://127.0.0.1:4222), ACCESS_TOKEN_SECONDS (default 900; the client refreshes two minutes
// before exp, so 130 makes it refresh after 10 seconds), S3_ENDPOINT, S3_BUCKET, S3_ACCESS_KEY, S3_SECRET_KEY (the
// loopback s3rver that the storage session hands out; .ci/hosts-sftp-s3.sh starts it), SYNC_TEST_SFTP_KEYS (its sshd's
// authorized-keys folder, where a device's SSH key is registered).
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using ApiServer;

// Builds an ASP.NET Core minimal API whose state lives in plain in-memory objects created here,
// before any route is mapped. Each client handler reads its fields through Input.Read, which
// caches the parsed body on the request, so later reads by Bearer or OwnMachine do not consume the
// body stream again. The handler then finds the caller through Bearer and changes shared state
// only inside lock (store.Gate). It answers through Ok or Fail, and publishes realtime events
// through Events only after the lock is released. Routes under /_test skip Bearer and pick their
// user by userId or userName through TestUser.
var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
if (string.IsNullOrWhiteSpace(config["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
// A missing, unparsable, zero or negative ACCESS_TOKEN_SECONDS falls back to 900 seconds, so a
// setting of "0" does not issue tokens that are already expired.
var accessSeconds = int.TryParse(config["ACCESS_TOKEN_SECONDS"], out var seconds) && seconds > 0 ? seconds : 900;
var store = new Store();
var money = new MoneyState();
var staking = new StakingState();
var support = new SupportState();
var dashboard = new DashboardState();
var tokens = new Tokens(TimeSpan.FromSeconds(accessSeconds));
builder.Services.AddSingleton(sp => new Events(config["NATS_URL"] ?? "nats://127.0.0.1:4222", sp.GetRequiredService<ILogger<Events>>()));

var app = builder.Build();
var events = app.Services.GetRequiredService<Events>();
var api = app.MapGroup("/api/v1/app");
string[] getOrPost = ["GET", "POST"];

// ---- Start, sign-in with two-factor, register, forgot password ----

api.MapPost("/auth/register", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var name = input.Str("username")?.Trim();
    var email = input.Str("email")?.Trim();
    var password = input.Str("password");
    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
        return Fail("auth.invalid_request", "User name, e-mail and password are required.");
    lock (store.Gate)
    {
        if (store.Users.Any(u => Same(u.UserName, name) || Same(u.Email, name)))
            return Fail("auth.account_exists", "The user name is taken.");
        if (store.Users.Any(u => Same(u.Email, email) || Same(u.UserName, email)))
            return Fail("auth.email_exists", "The e-mail is taken.");
        store.Users.Add(new User
        {
            Id = store.NextId(), UserName = name, Email = email, Password = password,
            Phone = input.Str("phone"), CountryCode = input.Str("countryCode"), AffiliateId = input.Str("affiliateId"),
            International = input.Str("international") == "true",
        });
    }
    return Ok(new { result = 1 });
});

api.MapPost("/auth/login", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var code = input.Str("twoFactorCode");
    User? user;
    lock (store.Gate) user = store.FindUser(input.Str("username"));
    if (user is null)
        return Fail("auth.account_not_exist", "The account does not exist.");
    if (user.Password != input.Str("password"))
        return Fail("auth.wrong_password", "Wrong password.");
    if (user.TwoFactorOn)
    {
        if (string.IsNullOrEmpty(code))
            return Fail("auth.need_two_factor", "A two-factor code is needed.");
        if (!TwoFactorCodeOk(user, code))
            return Fail("auth.invalid_two_factor", "Wrong two-factor code.");
    }
    return Ok(Session(user));
});

api.MapPost("/auth/forgot-password", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    User? user;
    lock (store.Gate) user = store.FindUser(input.Str("email") ?? input.Str("username"));
    // A real server would send a reset e-mail here; the stand-in only checks that the account exists.
    return user is null ? Fail("auth.email_not_exist", "No account has this e-mail.") : Ok(new { result = 1 });
});

api.MapPost("/auth/refresh", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var refresh = input.Str("refreshToken") ?? "";
    User? user = null;
    lock (store.Gate)
    {
        // A refresh token is good once: it is replaced by the one in the new session.
        if (store.RefreshTokens.Remove(refresh, out var entry) && entry.ExpiresAt > DateTime.UtcNow)
            user = store.Users.FirstOrDefault(u => u.Id == entry.UserId);
    }
    return user is null ? Fail("auth.invalid_refresh", "The refresh token is not valid.", 401) : Ok(Session(user));
});

api.MapMethods("/auth/me", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    return user is null ? Unauthorized() : Ok(UserJson(user));
});

// The client's adapter sends this as a GET and drops the body, so a user name in the query or body is
// used when present, else the signed-in user.
api.MapMethods("/auth/two-factor/precheck", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    User? user;
    lock (store.Gate) user = store.FindUser(input.Str("username") ?? input.Str("email"));
    user ??= await Bearer(req, input);
    return Ok(new { enabled = user?.TwoFactorOn == true });
});

api.MapMethods("/promotion/active-login-banners/{platformId}", getOrPost, (string platformId) =>
{
    var now = DateTime.UtcNow;
    lock (store.Gate)
        return Ok(store.Banners.Where(b => b.StartAt <= now && now < b.EndAt).Select(b => new
        {
            id = b.Id, title = b.Title, body = b.Body, imageUrl = b.ImageUrl, link = b.Link, type = "LINK",
            startAt = b.StartAt, endAt = b.EndAt, platformId,
        }).ToList());
});

// ---- Main shell (notifications, NATS session) ----

api.MapMethods("/auth/nats", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    return user is null ? Unauthorized() : Ok(NatsSession(user));
});

api.MapMethods("/notifications", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var pageIndex = Math.Max(0, input.Int("pageIndex") ?? 0);
    // A missing or non-positive pageSize means every item. The offset is computed in long and
    // clamped to int.MaxValue, so pageIndex 3 with pageSize int.MaxValue skips everything instead
    // of overflowing into a negative count.
    var pageSize = input.Int("pageSize") is > 0 and var size ? size : int.MaxValue;
    var ascending = string.Equals(input.Str("directionSort"), "ASC", StringComparison.OrdinalIgnoreCase);
    lock (store.Gate)
    {
        var mine = store.Notifications.Where(n => n.UserId == user.Id).ToList();
        var sorted = ascending ? mine.OrderBy(n => n.Id) : mine.OrderByDescending(n => n.Id);
        return Ok(new
        {
            items = sorted.Skip((int)Math.Min(int.MaxValue, (long)pageIndex * pageSize)).Take(pageSize).Select(NotificationJson).ToList(),
            total = mine.Count,
            unseenCount = mine.Count(n => !n.Read),
        });
    }
});

api.MapPost("/notifications/read", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var id = input.Int("id");
    int unseen;
    lock (store.Gate)
    {
        var note = store.Notifications.FirstOrDefault(n => n.UserId == user.Id && n.Id == id);
        if (note is null) return Fail("notification.not_found", "The notification does not exist.");
        note.Read = true;
        unseen = Unseen(user);
    }
    await events.NotificationChanged(user, unseen, id);
    return Ok(null);
});

api.MapPost("/notifications/read-all", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
        foreach (var note in store.Notifications.Where(n => n.UserId == user.Id))
            note.Read = true;
    await events.NotificationChanged(user, 0, null);
    return Ok(null);
});

// ---- The sync engine's object-storage session ----

api.MapMethods("/auth/storage", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    return user is null ? Unauthorized() : Ok(StorageSession(user));
});

// The device's public SSH key, added to the user's INPUT and OUTPUT SFTP accounts: SYNC_TEST_SFTP_KEYS is the
// folder of the loopback sshd's authorized-keys files, one an account (.ci/hosts-sftp-s3.sh).
api.MapPost("/auth/sftp-key", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    if (input.Str("publicKey") is not { Length: > 0 } key) return Fail("auth.invalid_key", "A public key is needed.");
    if (config["SYNC_TEST_SFTP_KEYS"] is { Length: > 0 } keys)
        foreach (var file in new[] { user.UserName, user.UserName + "_" }.Select(n => Path.Combine(keys, n)).Where(File.Exists))
            if (!File.ReadAllLines(file).Contains(key)) File.AppendAllText(file, key + "\n");
    return Ok(true);
});

// ---- Settings dialog (profile, password, two-factor) ----

// A GET reads the profile; a POST carrying profile fields (the adapter keeps those as POST) changes it.
api.MapMethods("/auth/profile-settings", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        user.FullName = input.Str("fullName") ?? user.FullName;
        user.Phone = input.Str("phone") ?? user.Phone;
        user.Gender = input.Int("gender") ?? user.Gender;
        user.Birthday = long.TryParse(input.Str("birthday"), out var birthday) ? birthday : user.Birthday;
        user.ProfilePhoto = input.Str("profilePhoto") ?? input.Str("avatar") ?? user.ProfilePhoto;
    }
    return Ok(UserJson(user));
});

// Notification and invoice settings: a GET reads the user's own, a POST stores the fields it carries.
api.MapMethods("/auth/notification-settings", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        foreach (var name in user.NotificationSettings.Keys.ToList())
            if (bool.TryParse(input.Str(name), out var on))
                user.NotificationSettings[name] = on;
        return Ok(new Dictionary<string, bool>(user.NotificationSettings));
    }
});

api.MapMethods("/auth/invoice-settings", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        user.InvoiceCustomerKind = input.Int("customerType") ?? user.InvoiceCustomerKind;
        if (input.Node("personal") is JsonObject personal) user.InvoicePersonal = (JsonObject)personal.DeepClone();
        if (input.Node("business") is JsonObject business) user.InvoiceBusiness = (JsonObject)business.DeepClone();
        return Ok(new { customerKind = user.InvoiceCustomerKind, personal = user.InvoicePersonal.DeepClone(), business = user.InvoiceBusiness.DeepClone() });
    }
});

api.MapPost("/auth/change-password", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var next = input.Str("newPassword");
    if (user.Password != input.Str("currentPassword"))
        return Fail("auth.wrong_password", "The current password is wrong.");
    if (string.IsNullOrEmpty(next) || next != input.Str("confirmPassword"))
        return Fail("auth.invalid_request", "The new passwords differ.");
    lock (store.Gate) user.Password = next;
    return Ok(null);
});

// The state and the authenticator setup in one reply: a secret per user and its otpauth URI as a PNG QR code.
api.MapMethods("/auth/two-factor", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    string secret;
    // The secret is created once per user under the lock and kept afterwards, so repeated calls
    // return the same secret and the same QR code until it is cleared.
    lock (store.Gate) secret = user.TwoFactorSecret ??= OtpNet.Base32Encoding.ToString(OtpNet.KeyGeneration.GenerateRandomKey(20));
    var uri = $"otpauth://totp/SollaTro:{Uri.EscapeDataString(user.UserName)}?secret={secret}&issuer=SollaTro";
    var png = QRCoder.PngByteQRCodeHelper.GetQRCode(uri, QRCoder.QRCodeGenerator.ECCLevel.M, 5);
    return Ok(new { enabled = user.TwoFactorOn, secret, qrUri = "data:image/png;base64," + Convert.ToBase64String(png) });
});

api.MapPost("/auth/two-factor/enable", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    if (!TwoFactorCodeOk(user, input.Str("twoFactorAuthentionCode")))
        return Fail("auth.invalid_two_factor", "Wrong two-factor code.");
    lock (store.Gate) user.TotpOn = true;
    return Ok(new { TwoFactorEnabled = true, ValidateTwoFactorPIN = true });
});

api.MapPost("/auth/two-factor/disable", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    if (!user.TwoFactorOn || !TwoFactorCodeOk(user, input.Str("twoFactorAuthentionCode")))
        return Fail("auth.invalid_two_factor", "Wrong two-factor code.");
    lock (store.Gate) (user.TotpOn, user.TwoFactorCode) = (false, null);
    return Ok(new { TwoFactorEnabled = false, ValidateTwoFactorPIN = true });
});

// ---- The release feed and its installer (UPDATE_FEED_URL=http://127.0.0.1:5080/updates/release_notes.json) ----

// The versions a test added (/_test/releases), as AppUpdateHelper reads them: a plain JSON list, no envelope.
var releases = new List<object>();
string? newestRelease = null;
app.MapGet("/updates/release_notes.json", () =>
{
    lock (store.Gate) return Results.Json(releases.ToList());
});

// The Linux installer next to the feed (SelfUpdateService's feed-sibling address): 1 MiB naming the newest
// version, with its length, so the download reports progress. It is no real package.
app.MapGet("/updates/talbeMexGPU_Linux.deb", () =>
{
    string? newest;
    lock (store.Gate) newest = newestRelease;
    if (newest is null) return Results.NotFound();
    // The body is a zero-filled 1 MiB buffer with only the version line written at its start, so
    // its length is always 1,048,576 bytes whatever the version.
    var bytes = new byte[1 << 20];
    System.Text.Encoding.ASCII.GetBytes($"SollaTro {newest} installer stand-in\n").CopyTo(bytes, 0);
    return Results.File(bytes, "application/vnd.debian.binary-package");
});

// ---- Dashboard routes ----

api.MapMethods("/master/banners/{platformId}", getOrPost, async (HttpRequest req) =>
{
    if (await Bearer(req) is null) return Unauthorized();
    lock (store.Gate)
        return Ok(dashboard.Banners.Select(b => new { id = b.Id, title = b.Title, imageUrl = b.ImageUrl, banner = b.ImageUrl, link = b.Link, type = "LINK", platformId = 4 }).ToList());
});

// Test-only: a banner the server offers on the dashboard.
app.MapPost("/_test/dashboard-banners", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var banner = new DashboardBanner(store.NextId(), input.Str("title") ?? "", input.Str("imageUrl"), input.Str("link"));
    lock (store.Gate) dashboard.Banners.Add(banner);
    return Ok(banner);
});

// ---- Machine routes ----

var machines = new MachineState();
string Setting(string name, string fallback) => string.IsNullOrWhiteSpace(config[name]) ? fallback : config[name]!;

object MachineJson(RentedMachine m) => new
{
    id = m.Id, name = m.Name, computerName = m.Name, status = m.Status, bootReady = m.BootReady, canBoot = m.Status == RentedMachine.Off,
    operatingSystem = m.OperatingSystem, osVersion = m.OsVersion, packageId = m.Package.Id, packageName = m.Package.Name,
    gpuCount = m.Package.GpuCount, gpuCode = m.Package.GpuCode, priceHour = m.Package.PriceHour, minimumBoot = m.Package.MinimumBoot,
    masterName = m.Package.MasterName, createdAt = m.CreatedAt, startTime = m.StartTime, fixedRental = m.FixedRental, endDate = m.EndDate,
    remoteAddress = Setting("MACHINE_RDP_HOST", "127.0.0.1"), remotePort = int.Parse(Setting("MACHINE_RDP_PORT", "3389")),
    ipAddress = Setting("MACHINE_RDP_HOST", "127.0.0.1"), sshPort = Setting("MACHINE_SSH_PORT", "22"),
    remoteUser = Setting("MACHINE_USER", ""), remotePassword = Setting("MACHINE_PASSWORD", ""),
    softwareLicenseId = m.SoftwareLicenseId, softwareLicenseEnabled = m.SoftwareLicenseEnabled,
};

// The caller's machine of the request's machineId, or null.
async Task<(User? User, RentedMachine? Machine)> OwnMachine(HttpRequest req, string? id = null)
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    var machineId = id is not null ? int.TryParse(id, out var v) ? v : (int?)null : input.Int("machineId");
    lock (store.Gate)
        return (user, user is null ? null : machines.Machines.FirstOrDefault(m => m.Id == machineId && m.UserId == user.Id));
}

api.MapMethods("/rental/machines", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
        return Ok(machines.Machines.Where(m => m.UserId == user.Id).OrderByDescending(m => m.CreatedAt).Select(MachineJson).ToList());
});

api.MapMethods("/rental/packages", getOrPost, async (HttpRequest req) =>
{
    if (await Bearer(req) is null) return Unauthorized();
    lock (store.Gate)
        return Ok(machines.Packages.Select(p => new
        {
            id = p.Id, name = p.Name, gpuCount = p.GpuCount, gpuCode = p.GpuCode, priceHour = p.PriceHour, minimumBoot = p.MinimumBoot,
        }).ToList());
});

api.MapPost("/rental/operating-systems", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    if (await Bearer(req, input) is null) return Unauthorized();
    lock (store.Gate)
        return Ok(machines.Packages.Where(p => p.Id == input.Str("packageId"))
            .Select(p => new { osId = p.OsId, osName = p.OsName, osVersion = p.OsVersion, osBuild = p.OsBuild }).ToList());
});

api.MapPost("/rental/masters", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    if (await Bearer(req, input) is null) return Unauthorized();
    lock (store.Gate)
        return Ok(machines.Packages.Where(p => p.Id == input.Str("packageId"))
            .Select(p => new { id = p.MasterId, name = p.MasterName, description = p.MasterName, softwareDetails = "", isBlank = false }).ToList());
});

api.MapPost("/rental/create-image", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var package = machines.Packages.FirstOrDefault(p => p.Id == input.Str("packageId"));
        if (package is null || input.Int("masterId") != package.MasterId)
            return Fail("rental.invalid_request", "Unknown package or master.");
        var machine = new RentedMachine
        {
            Id = store.NextId(), UserId = user.Id, Name = input.Str("imageName") ?? "", Package = package,
            OperatingSystem = input.Int("os") ?? package.OsId, OsVersion = input.Str("osVersion") ?? package.OsVersion,
        };
        machines.Machines.Add(machine);
        return Ok(new { createImageResult = 1, machine = MachineJson(machine) });
    }
});

api.MapPost("/rental/boot", async (HttpRequest req) =>
{
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
    {
        if (machine.Status != RentedMachine.Off) return Fail("rental.invalid_state", "The machine is not off.");
        if (user.Balance < machine.Package.MinimumBoot) return Ok(new { bootResult = 4 });
        machine.Status = RentedMachine.Running;
        machine.BootReady = true;
        machine.StartTime = DateTime.UtcNow;
    }
    await events.MachineStatusChanged(user.Id, machine.Id, RentedMachine.Running);
    return Ok(new { bootResult = 1 });
});

api.MapPost("/rental/shutdown", async (HttpRequest req) =>
{
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    DateTime started;
    lock (store.Gate)
    {
        if (machine.Status != RentedMachine.Running) return Fail("rental.invalid_state", "The machine is not running.");
        started = machine.StartTime ?? DateTime.UtcNow;
        machine.Status = RentedMachine.Off;
        machine.BootReady = false;
        machine.StartTime = null;
    }
    await events.MachineStatusChanged(user.Id, machine.Id, RentedMachine.Off);
    return Ok(new { MachineId = machine.Id, BillingStartTime = started, BillingEndTime = DateTime.UtcNow });
});

foreach (var action in new[] { "restart", "reset", "remove" })
{
    api.MapPost("/rental/" + action, async (HttpRequest req) =>
    {
        var (user, machine) = await OwnMachine(req);
        if (user is null) return Unauthorized();
        if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
        lock (store.Gate)
        {
            if (action == "remove") machines.Machines.Remove(machine);
            else if (machine.Status != RentedMachine.Running) return Fail("rental.invalid_state", "The machine is not running.");
        }
        return Ok(null);
    });
}

api.MapPost("/rental/settings", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
        machine.Name = input.Str("renameMachine") is { Length: > 0 } name ? name : machine.Name;
    return Ok(null);
});

// Clone: copies of an off machine (its package and system), listed off; change package: an off or saved machine
// moves to another package.
api.MapPost("/rental/clone", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
    {
        if (machine.Status != RentedMachine.Off) return Fail("rental.invalid_state", "Shut the machine down first.");
        for (var i = 1; i <= Math.Max(1, input.Int("numberOfCopy") ?? 1); i++)
            machines.Machines.Add(new RentedMachine
            {
                Id = store.NextId(), UserId = user.Id, Name = $"{machine.Name} ({i})", Package = machine.Package,
                OperatingSystem = machine.OperatingSystem, OsVersion = machine.OsVersion,
            });
    }
    return Ok(new { cloneImageResult = 1 });
});

api.MapPost("/rental/change-package", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
    {
        var package = machines.Packages.FirstOrDefault(p => p.Id == input.Str("packageId"));
        if (package is null) return Fail("rental.invalid_request", "Unknown package.");
        if (machine.Status != RentedMachine.Off) return Fail("rental.invalid_state", "Shut the machine down first.");
        machine.Package = package;
    }
    return Ok(null);
});

// Fixed rental: buy (fixed-rental/) or extend (renewal-machine) a period for the listed machines, paid from
// the balance; deactivate returns them to hourly rental.
int PeriodHours(int? period) => period switch { 1 => 168, 2 => 720, 3 => 24, 4 => 6, 5 => 3, _ => 1 };

async Task<IResult> BuyFixedRental(HttpRequest req, int? period, int? units, IEnumerable<int> ids)
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var owned = machines.Machines.Where(m => m.UserId == user.Id && ids.Contains(m.Id)).ToList();
        if (owned.Count == 0) return Fail("rental.machine_not_found", "No such machine.");
        // Worked example: period 2 (720 hours) with units 3 gives 2160 hours. Two machines at 0.5
        // an hour then cost 2 × 0.5 × 2160 = 2160 from the balance. A still-running end date is
        // extended from that date, while an expired or missing one counts from now.
        var hours = PeriodHours(period) * Math.Max(1, units ?? 1);
        var cost = owned.Sum(m => m.Package.PriceHour * hours);
        if (user.Balance < cost) return Fail("rental.balance_not_enough", "The balance does not cover the period.");
        user.Balance -= cost;
        foreach (var m in owned)
        {
            m.FixedRental = true;
            m.EndDate = (m.EndDate > DateTime.UtcNow ? m.EndDate.Value : DateTime.UtcNow).AddHours(hours);
        }
        return Ok(new { fixedRental = true, packageId = owned[0].Package.Id, endDate = owned[0].EndDate });
    }
}

// JSON null elements become id 0. A field that is not an array gives no ids, which BuyFixedRental
// refuses as no such machine and deactivate treats as doing nothing.
static IEnumerable<int> Ids(JsonNode? node) => node is JsonArray array ? array.Select(n => (int?)n?.GetValue<long>() ?? 0) : [];

api.MapPost("/fixed-rental", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    return await BuyFixedRental(req, input.Int("timeUnit"), input.Int("periodUnit"), Ids(input.Node("machineIds")));
});

api.MapPost("/fixed-rental/renewal-machine", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    return await BuyFixedRental(req, input.Int("period"), input.Int("periodUnit"), Ids(input.Node("listMachineId")));
});

api.MapPost("/fixed-rental/deactivate", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var ids = Ids(input.Node("listMachineId")).ToList();
    lock (store.Gate)
        foreach (var m in machines.Machines.Where(m => m.UserId == user.Id && ids.Contains(m.Id)))
        {
            m.FixedRental = false;
            m.EndDate = null;
        }
    return Ok(null);
});

// No gateway list here: the client falls back to its Vietnam gateway (the .rdp route below).
api.MapMethods("/rental/remote-gateways", getOrPost, async (HttpRequest req) =>
    await Bearer(req) is null ? Unauthorized() : Ok(Array.Empty<object>()));

// The Vietnam gateway's .rdp file for the machine, pointing at this machine's RDP host.
api.MapGet("/rental/remote-desktop/{id}/{gateway}", async (HttpRequest req, string id) =>
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    var rdp = $"full address:s:{Setting("MACHINE_RDP_HOST", "127.0.0.1")}:{Setting("MACHINE_RDP_PORT", "3389")}\r\nusername:s:{Setting("MACHINE_USER", "")}\r\n";
    return Results.Bytes(System.Text.Encoding.UTF8.GetBytes(rdp), "application/x-rdp");
});

// Software licence on or off: on only where the licence was paid (a test's /_test/software-license).
api.MapPost("/rental/license", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    var enable = bool.TryParse(input.Str("isEnabled"), out var on) && on;
    lock (store.Gate)
    {
        if (enable && (!machine.SoftwareLicensePaid || input.Int("typeSoftwareId") != machine.SoftwareLicenseId))
            return Fail("rental.license_unpaid", "No paid licence for this machine.");
        machine.SoftwareLicenseEnabled = enable;
    }
    return Ok(null);
});

// Snapshots of the caller's machines: listed, checked, taken and restored while the machine is off; renamed at any time.
object SnapshotJson(Snapshot s) => new { id = s.Id, machineId = s.MachineId, name = s.Name, description = s.Description, status = Snapshot.Succeed, loadingProgress = 0 };

string? SnapshotRefusal(RentedMachine machine) =>
    machine.Status != RentedMachine.Off ? "Shut the machine down first."
    : machines.Snapshots.Count(s => s.MachineId == machine.Id) >= MachineState.MaxSnapshots ? $"A machine keeps at most {MachineState.MaxSnapshots} snapshots."
    : null;

api.MapMethods("/machine-snapshot/{id:int}", getOrPost, async (HttpRequest req, string id) =>
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
        return Ok(machines.Snapshots.Where(s => s.MachineId == machine.Id).Select(SnapshotJson).ToList());
});

api.MapMethods("/machine-snapshot/conditional/{id:int}", getOrPost, async (HttpRequest req, string id) =>
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
    {
        var refusal = SnapshotRefusal(machine);
        return Ok(new { allowed = refusal is null, reason = refusal, maxSnapshot = MachineState.MaxSnapshots, typeUser = 0 });
    }
});

api.MapPost("/machine-snapshot", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
    {
        if (SnapshotRefusal(machine) is { } refusal) return Fail("rental.invalid_state", refusal);
        machines.Snapshots.Add(new Snapshot { Id = store.NextId(), MachineId = machine.Id, Name = input.Str("name") ?? "", Description = input.Str("description") ?? "" });
    }
    return Ok(null);
});

foreach (var action in new[] { "restore", "remove", "update" })
{
    api.MapPost("/machine-snapshot/" + action, async (HttpRequest req) =>
    {
        var input = await Input.Read(req);
        var user = await Bearer(req, input);
        if (user is null) return Unauthorized();
        lock (store.Gate)
        {
            var snapshot = machines.Snapshots.FirstOrDefault(s => s.Id == input.Int("id"));
            var machine = machines.Machines.FirstOrDefault(m => m.Id == snapshot?.MachineId && m.UserId == user.Id);
            if (snapshot is null || machine is null) return Fail("rental.machine_not_found", "No such snapshot.");
            if (action == "remove") machines.Snapshots.Remove(snapshot);
            else if (action == "update")
            {
                snapshot.Name = input.Str("name") ?? snapshot.Name;
                snapshot.Description = input.Str("description") ?? snapshot.Description;
            }
            else if (machine.Status != RentedMachine.Off) return Fail("rental.invalid_state", "Shut the machine down first.");
        }
        return Ok(null);
    });
}

// ---- Transfer routes ----

var transfers = new TransferState();

// 001 reads the job rows in PascalCase; the progress also as the JSON text of MessageText, where the client computes the percentage.
object JobJson(TransferJob j) => new Dictionary<string, object?>
{
    ["Id"] = j.Id, ["Type"] = j.Type, ["Status"] = j.Status, ["Data"] = j.Data, ["TotalFile"] = j.TotalFile,
    ["MessageText"] = System.Text.Json.JsonSerializer.Serialize(new
    {
        j.TotalFile, j.FileTransferred, j.TotalByte, j.ByteTransferred, j.Status, j.Type, IsDone = j.Status == TransferJob.Done,
    }),
    ["FileTransferred"] = j.FileTransferred, ["TotalByte"] = j.TotalByte, ["ByteTransferred"] = j.ByteTransferred, ["HangfireJobId"] = j.Id,
    ["CreatedAt"] = j.CreatedAt, ["LastModifiedAt"] = j.LastModifiedAt,
};

// A copy job into or out of one of the caller's machines' image; it waits until a test moves it.
api.MapPost("/transfer-with-image/add-job-transfer-with-image", async (HttpRequest req) =>
{
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    var input = await Input.Read(req);
    var job = new TransferJob { Id = store.NextId(), UserId = user.Id, MachineId = machine.Id, Type = input.Int("typeId") ?? 0, Data = input.Str("data") ?? "[]" };
    lock (store.Gate) transfers.Jobs.Add(job);
    return Ok(job.Id);
});

api.MapPost("/transfer-with-image/get-job-transfer-with-image-by-token", async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
        return Ok(transfers.Jobs.Where(j => j.UserId == user.Id).OrderByDescending(j => j.Id).Select(JobJson).ToList());
});

api.MapPost("/transfer-with-image/retry-job-transfer-with-image", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var job = transfers.Jobs.FirstOrDefault(j => j.UserId == user.Id && j.Id == input.Int("jobId"));
        if (job is null) return Fail("transfer.job_not_found", "No such job.");
        job.Status = TransferJob.Waiting;
        job.LastModifiedAt = DateTime.UtcNow;
    }
    return Ok(true);
});

api.MapPost("/transfer-with-image/delete-all-job-transfer-done", async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate) transfers.Jobs.RemoveAll(j => j.UserId == user.Id && j.Status == TransferJob.Done);
    return Ok(true);
});

// The sync history: a "sync INPUT to Z" entry (action 20) queues a sync job of its folder; other entries are only logged.
api.MapPost("/sync/update-gpuhubsync-history", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    if (input.Int("action") == SyncJob.InputToZ)
        lock (store.Gate) transfers.SyncJobs.Add(new SyncJob { Id = store.NextId(), UserId = user.Id, Path = input.Str("currentPath") ?? "/" });
    return Ok(true);
});

// A history entry's status and a finished transfer's changed files (the machine's sync agent reads them, the client doesn't): taken, not kept.
foreach (var route in new[] { "/sync/update-status-gpuhubsync-history", "/sync/add-detect-change-item" })
    api.MapPost(route, async (HttpRequest req) => await Bearer(req) is null ? Unauthorized() : Ok(true));

// The account's sync jobs, newest first, in the rows 001 reads (PascalCase; the type as "kind", the progress as "log").
api.MapMethods("/sync/", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
        return Ok(transfers.SyncJobs.Where(j => j.UserId == user.Id).OrderByDescending(j => j.Id).Select(j => new Dictionary<string, object?>
        {
            ["Id"] = j.Id, ["kind"] = SyncJob.InputToZ, ["Status"] = j.Status, ["InQueue"] = j.Status == 0, ["log"] = j.Progress,
            ["Param1"] = j.Path, ["CreatedAt"] = j.CreatedAt,
        }).ToList());
});

// ---- Image mounts: a machine's image, mounted for the caller, and its folders ----

static string ParentOf(string path) => path.LastIndexOf('/') <= 0 ? "/" : path[..path.LastIndexOf('/')];
static string Under(string folder, string name) => folder.TrimEnd('/') + "/" + name;

// The machine's image size: the length of what its image holds.
api.MapPost("/rental/get-image-size", async (HttpRequest req) =>
{
    var (user, machine) = await OwnMachine(req);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate)
        return Ok(new { vhdxLength = transfers.Image(machine.Id).Entries.Values.Sum(e => e.Size) });
});

api.MapPost("/image-mounts/{id}", async (HttpRequest req, string id) =>
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return Unauthorized();
    if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
    lock (store.Gate) transfers.Image(machine.Id).Mounted = true;
    return Ok(new { mounted = true });
});

api.MapGet("/image-mounts/{id}", async (HttpRequest req, string id) =>
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return Unauthorized();
    lock (store.Gate) return Ok(new { mounted = machine is not null && transfers.Image(machine.Id).Mounted });
});

api.MapDelete("/image-mounts/{id}", async (HttpRequest req, string id) =>
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return Unauthorized();
    if (machine is not null) lock (store.Gate) transfers.Image(machine.Id).Mounted = false;
    return Ok(true);
});

// The caller's mounted image, or an error reply.
async Task<(MachineImage? Image, IResult? Error)> MountedImage(HttpRequest req, string id)
{
    var (user, machine) = await OwnMachine(req, id);
    if (user is null) return (null, Unauthorized());
    lock (store.Gate)
        return machine is not null && transfers.Image(machine.Id).Mounted
            ? (transfers.Image(machine.Id), null) : (null, Fail("image.not_mounted", "The machine's image is not mounted."));
}

api.MapGet("/image-mounts/{id}/entries", async (HttpRequest req, string id) =>
{
    var (image, error) = await MountedImage(req, id);
    if (image is null) return error!;
    var folder = (await Input.Read(req)).Str("path") is { Length: > 0 } p ? p : "/";
    // The requested folder is normalised before matching: "/a/" becomes "/a", and "/" trims to ""
    // and is padded back to "/". Only direct children match, because ParentOf("/x") is "/" and
    // ParentOf("/a/b") is "/a".
    lock (store.Gate)
        return Ok(image.Entries.Where(e => ParentOf(e.Key) == folder.TrimEnd('/').PadRight(1, '/')).Select(e => new Dictionary<string, object>
        {
            ["Name"] = e.Key[(e.Key.LastIndexOf('/') + 1)..], ["Path"] = e.Key, ["IsDirectory"] = e.Value.IsDirectory,
            ["Size"] = e.Value.Size, ["ModifiedUtc"] = e.Value.ModifiedUtc,
        }).ToList());
});

api.MapPost("/image-mounts/{id}/directories", async (HttpRequest req, string id) =>
{
    var (image, error) = await MountedImage(req, id);
    if (image is null) return error!;
    var path = (await Input.Read(req)).Str("path") ?? "";
    if (!path.StartsWith('/') || path == "/") return Fail("image.bad_path", "A folder path under / is needed.");
    lock (store.Gate) image.Entries[path.TrimEnd('/')] = (true, 0, DateTime.UtcNow);
    return Ok(true);
});

api.MapPost("/image-mounts/{id}/rename", async (HttpRequest req, string id) =>
{
    var (image, error) = await MountedImage(req, id);
    if (image is null) return error!;
    var input = await Input.Read(req);
    var (path, newName) = (input.Str("path") ?? "", input.Str("newName") ?? "");
    var target = Under(ParentOf(path), newName);
    lock (store.Gate)
    {
        if (!image.Entries.ContainsKey(path) || newName.Length == 0 || newName.Contains('/') || image.Entries.ContainsKey(target))
            return Fail("image.bad_rename", "No such entry, or the new name is taken.");
        // The entry and everything under it are moved. Renaming "/a" to "b" turns "/a" into "/b"
        // and "/a/c" into "/b/c", while "/ab" is left alone because the prefix test requires the
        // trailing slash.
        foreach (var key in image.Entries.Keys.Where(k => k == path || k.StartsWith(path + "/")).ToList())
        {
            image.Entries[target + key[path.Length..]] = image.Entries[key];
            image.Entries.Remove(key);
        }
    }
    return Ok(true);
});

api.MapDelete("/image-mounts/{id}/entries", async (HttpRequest req, string id) =>
{
    var (image, error) = await MountedImage(req, id);
    if (image is null) return error!;
    var path = (await Input.Read(req)).Str("path") ?? "";
    lock (store.Gate)
        foreach (var key in image.Entries.Keys.Where(k => k == path || k.StartsWith(path + "/")).ToList())
            image.Entries.Remove(key);
    return Ok(true);
});

// ---- Money routes ----

api.MapMethods("/billing/history", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var pageIndex = Math.Max(0, input.Int("pageIndex") ?? 0);
    var pageSize = input.Int("pageSize") is > 0 and var size ? size : int.MaxValue;
    var ascending = Same(input.Str("directionSort"), "ASC");
    lock (store.Gate)
    {
        var mine = money.Charges.Where(c => c.UserId == user.Id).ToList();
        var sorted = ascending ? mine.OrderBy(c => c.EndedAt).ThenBy(c => c.Id) : mine.OrderByDescending(c => c.EndedAt).ThenByDescending(c => c.Id);
        return Ok(new
        {
            items = sorted.Skip((int)Math.Min(int.MaxValue, (long)pageIndex * pageSize)).Take(pageSize).Select(ChargeJson).ToList(),
            total = mine.Count,
        });
    }
});

api.MapMethods("/billing/summary", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var mine = money.Charges.Where(c => c.UserId == user.Id).ToList();
        var hours = mine.Sum(c => (c.EndedAt - c.StartedAt).TotalHours);
        return Ok(new
        {
            billingAmount = mine.Sum(c => c.Amount), bonusAmount = mine.Sum(c => c.Bonus),
            machineCount = mine.Select(c => c.MachineId).Distinct().Count(), runningCount = 0, totalDuration = $"{hours:0.##}h",
        });
    }
});

api.MapMethods("/billing/invoice/{id}", getOrPost, async (HttpRequest req, string id) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    Charge? charge;
    lock (store.Gate) charge = money.Charges.FirstOrDefault(c => c.UserId == user.Id && (c.Id.ToString() == id || c.Code == id));
    if (charge is null) return Fail("billing.not_found", "The charge does not exist.");
    Func<string?, string?> e = System.Net.WebUtility.HtmlEncode;
    var html = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Invoice {e(charge.Code)}</title></head><body>"
        + $"<h1>Invoice {e(charge.Code)}</h1><p>{e(user.UserName)}</p><table>"
        + $"<tr><td>Machine</td><td>{e(charge.MachineName)}</td></tr><tr><td>Package</td><td>{e(charge.PackageName ?? "")}</td></tr>"
        + $"<tr><td>From</td><td>{charge.StartedAt:u}</td></tr><tr><td>To</td><td>{charge.EndedAt:u}</td></tr>"
        + $"<tr><td>Charged</td><td>{charge.Amount:0.00}</td></tr><tr><td>Bonus charged</td><td>{charge.Bonus:0.00}</td></tr></table></body></html>";
    return Ok(new { payload = html, fileName = $"invoice-{charge.Code}.pdf" });
});

// Gateway limits and the quote are the same for every method: points equal the amount, with no bonus.
api.MapMethods("/payment/conditional", getOrPost, async (HttpRequest req) =>
    await Bearer(req) is null ? Unauthorized() : Ok(new { minimum = MoneyState.RechargeMinimum, maximum = MoneyState.RechargeMaximum, deleted = false }));

api.MapMethods("/payment/calculate", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    if (await Bearer(req, input) is null) return Unauthorized();
    var amount = input.Decimal("amount") ?? 0;
    return Ok(new { fee = 0, total = amount, amount, talbemexPoint = amount, bonusPoint = 0 });
});

// A recharge is recorded as incomplete (unpaid) with the gateway page's address; only a test's call pays it.
api.MapPost("/payment", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var amount = input.Decimal("amount") ?? 0;
    if (amount < MoneyState.RechargeMinimum || amount > MoneyState.RechargeMaximum) return Fail("payment.invalid_amount", "The amount is outside the gateway's limits.");
    Payment payment;
    lock (store.Gate)
    {
        var id = store.NextId();
        var code = $"T{id:D6}";
        payment = new Payment
        {
            Id = id, UserId = user.Id, Code = code, Method = input.Int("paymentMethod") ?? 0, Amount = amount, Points = amount,
            PayUrl = $"{req.Scheme}://{req.Host}/pay/{code}", ExpiresAt = DateTime.UtcNow.AddMinutes(30),
        };
        money.Payments.Add(payment);
    }
    return Ok(new { id = payment.Code, checkoutUrl = payment.PayUrl, qrPayload = (string?)null, status = "PENDING", method = payment.Method });
});

api.MapMethods("/transaction", getOrPost, async (HttpRequest req) => await TransactionPage(req, p => !p.IsCoupon));

api.MapMethods("/transaction/coupons", getOrPost, async (HttpRequest req) => await TransactionPage(req, p => p.IsCoupon));

// A paid recharge has an invoice; an unpaid one has none.
api.MapMethods("/transaction/invoice/{id}", getOrPost, async (HttpRequest req, string id) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    Payment? payment;
    lock (store.Gate) payment = money.Payments.FirstOrDefault(p => p.UserId == user.Id && (p.Id.ToString() == id || p.Code == id));
    if (payment is not { Status: 1 }) return Fail("transaction.invoice_unavailable", "Only a paid transaction has an invoice.");
    var html = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Invoice {payment.Code}</title></head><body>"
        + $"<h1>Invoice {payment.Code}</h1><p>{System.Net.WebUtility.HtmlEncode(user.UserName)}</p><p>Amount {payment.Amount:0.00}</p><p>Points {payment.Points:0.00}</p></body></html>";
    return Ok(new { payload = html, transactionCode = payment.Code });
});

// A coupon a test added credits its points once per user; any other code is refused.
api.MapPost("/payment/coupon", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var code = input.Str("couponCode")?.Trim();
    lock (store.Gate)
    {
        var coupon = money.Coupons.FirstOrDefault(c => Same(c.Code, code));
        if (coupon is null) return Fail("payment.coupon_invalid", "The coupon does not exist.");
        if (money.Payments.Any(p => p.UserId == user.Id && p.IsCoupon && Same(p.Details, coupon.Code)))
            return Fail("payment.coupon_used", "The coupon was already used.");
        var id = store.NextId();
        money.Payments.Add(new Payment
        {
            Id = id, UserId = user.Id, Code = $"C{id:D6}", Method = 8, Bonus = coupon.Points, Status = 1, IsCoupon = true, Details = coupon.Code,
        });
        user.ExtraBalance += coupon.Points;
    }
    await events.BalanceChanged(user);
    return Ok(null);
});

// Vouchers exist only when a test added them; buying one takes its price from the main balance.
api.MapGet("/promotion/available-vouchers/{platformId}", async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
        return Ok(money.Vouchers.Where(v => !money.HeldVouchers.Contains((user.Id, v.Code))).Select(VoucherJson).ToList());
});

// The active promotion popup is the one a test set through /_test/promotion-popup (none otherwise, or once a test
// sends none).
api.MapMethods("/promotion/active-promotion-popup/{platformId}", getOrPost, (string platformId) =>
{
    lock (store.Gate)
        return Ok(money.PromotionPopup is { } p ? new { id = p.Id, title = p.Title, imageUrl = p.ImageUrl, popup = true, platformId, startAt = DateTime.UtcNow.Date } : null);
});

api.MapGet("/promotion/my-vouchers/{platformId}", async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate)
        return Ok(money.Vouchers.Where(v => money.HeldVouchers.Contains((user.Id, v.Code))).Select(VoucherJson).ToList());
});

object VoucherJson(Voucher v) => new
{
    id = v.Id, code = v.Code, amount = v.Points, type = v.Type, referenceType = v.ReferenceType, referenceId = v.ReferenceId,
    referenceParams = v.ReferenceParams,
};

// A survey coupon's questions are those the test gave it; answering every one adds the coupon to the wallet. A showcase
// or social entry is kept for staff to check, so its coupon is not added here.
api.MapGet("/promotion/survey-questions/{platformId}/{refId}", async (HttpRequest req, string refId) =>
{
    if (await Bearer(req) is null) return Unauthorized();
    lock (store.Gate)
    {
        var questions = money.Vouchers.FirstOrDefault(v => v.ReferenceType == 1 && v.ReferenceId == refId)?.Questions?.DeepClone() as System.Text.Json.Nodes.JsonArray ?? [];
        foreach (var question in questions.OfType<System.Text.Json.Nodes.JsonObject>())
            question["refId"] = int.TryParse(refId, out var id) ? id : 0;
        return Ok(questions);
    }
});

api.MapPost("/promotion/showcase", async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    var form = await req.ReadFormAsync();
    var payload = System.Text.Json.Nodes.JsonNode.Parse(form["payload"].ToString() is { Length: > 0 } text ? text : "{}");
    var id = (int?)payload?["CouponVoucherId"] ?? 0;
    lock (store.Gate)
    {
        var voucher = money.Vouchers.FirstOrDefault(v => v.Id == id);
        if (voucher is null || money.HeldVouchers.Contains((user.Id, voucher.Code))) return Fail("promotion.voucher_unavailable", "The coupon is not available.");
        if (voucher.ReferenceType == 1)
        {
            var answers = System.Text.Json.Nodes.JsonNode.Parse((string?)payload?["JsonAnswers"] ?? "[]") as System.Text.Json.Nodes.JsonArray ?? [];
            // When the voucher has no question array, the comparison with null is false, so any
            // answer list passes. Otherwise, 2 answers to 3 questions are refused.
            if (answers.Count < (voucher.Questions as System.Text.Json.Nodes.JsonArray)?.Count) return Fail("promotion.survey_incomplete", "Every question needs an answer.");
            money.HeldVouchers.Add((user.Id, voucher.Code));
        }
        else
            money.CouponEntries.Add((user.Id, voucher.Id, payload?.ToJsonString() ?? "{}"));
    }
    return Ok(true);
});

api.MapPost("/promotion/redeem-voucher", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var voucher = money.Vouchers.FirstOrDefault(v => Same(v.Code, input.Str("code")));
        if (voucher is null || money.HeldVouchers.Contains((user.Id, voucher.Code))) return Fail("promotion.voucher_unavailable", "The voucher is not available.");
        if (user.Balance < voucher.Points) return Fail("promotion.balance_not_enough", "The balance does not cover the voucher.");
        user.Balance -= voucher.Points;
        money.HeldVouchers.Add((user.Id, voucher.Code));
    }
    await events.BalanceChanged(user);
    return Ok(null);
});

api.MapMethods("/creditback", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate) return Ok(new { total = money.Creditbacks.Where(c => c.UserId == user.Id).Sum(c => c.Amount), estimate = 0 });
});

api.MapMethods("/creditback/history", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var pageIndex = Math.Max(0, input.Int("pageIndex") ?? 0);
    var pageSize = input.Int("pageSize") is > 0 and var size ? size : int.MaxValue;
    lock (store.Gate)
    {
        var mine = money.Creditbacks.Where(c => c.UserId == user.Id).OrderByDescending(c => c.Id).ToList();
        return Ok(new
        {
            items = mine.Skip((int)Math.Min(int.MaxValue, (long)pageIndex * pageSize)).Take(pageSize)
                .Select(c => new { id = c.Id, amount = c.Amount, createdAt = c.CreatedAt, note = c.Note }).ToList(),
            total = mine.Count,
        });
    }
});

// Developer API: enabling (again) hands out a new token; restrictions are the addresses the token may be used from.
api.MapMethods("/developer", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate) return Ok(DeveloperJson(user));
});

api.MapPost("/developer/enable", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var dev = Developer(user);
        dev.Enabled = Same(input.Str("isEnabled"), "true");
        if (dev.Enabled) dev.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
        return Ok(DeveloperJson(user));
    }
});

api.MapPost("/developer/restriction", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var address = input.Str("domainOrIp")?.Trim();
    lock (store.Gate)
    {
        var dev = Developer(user);
        if (string.IsNullOrEmpty(address) || dev.Restrictions.Contains(address, StringComparer.OrdinalIgnoreCase))
            return Fail("developer.invalid_restriction", "The address is empty or already listed.");
        dev.Restrictions.Add(address);
        return Ok(DeveloperJson(user));
    }
});

api.MapPost("/developer/restriction/remove", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        Developer(user).Restrictions.RemoveAll(r => Same(r, input.Str("domainOrIp")));
        return Ok(DeveloperJson(user));
    }
});

// The caller's address, for the API section's "add my IP" (PUBLIC_IP_URL points the client here).
app.MapGet("/ip", (HttpContext ctx) => Results.Text(ctx.Connection.RemoteIpAddress?.MapToIPv4().ToString() ?? ""));

// Extra services: a request (or issue report, type 8) is recorded as pending; the same pending type for the same
// machine is refused as a duplicate, and one whose type needs a value (storage, ports, package, licence) without it
// is refused as empty. A port is taken while an open-port request (type 3) that is not rejected or closed lists it.
api.MapGet("/extra-service", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var status = input.Int("status") ?? 0;
    lock (store.Gate)
    {
        var mine = money.ServiceRequests.Where(r => r.UserId == user.Id && (status == 0 || r.Status == status));
        var sorted = Same(input.Str("directionSort"), "ASC") ? mine.OrderBy(r => r.Id) : mine.OrderByDescending(r => r.Id);
        return Ok(sorted.Select(r => new
        {
            id = r.Id.ToString(), extraServiceId = r.Type, status = r.Status, serviceDetails = r.Details ?? "", machineId = r.MachineId,
            note = r.Note, staffNote = (string?)null, createdAt = r.CreatedAt, lastModifiedAt = r.CreatedAt,
        }).ToList());
    }
});

api.MapMethods("/extra-service/port-available/{port:int}", getOrPost, async (HttpRequest req, int port) =>
{
    if (await Bearer(req) is null) return Unauthorized();
    // A port counts as taken only while an open-port request (type 3) with status 3 or below lists
    // it exactly in its comma-separated details. "8080,8081" holds 8081, but "8080, 8081" does
    // not, because of the space.
    lock (store.Gate)
        return Ok(new { port, available = !money.ServiceRequests.Any(r => r.Type == 3 && r.Status <= 3 && (r.Details ?? "").Split(',').Contains(port.ToString())) });
});

api.MapPost("/extra-service", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var type = input.Int("type") ?? 0;
    var machineId = input.Int("machineId") is > 0 and var id ? id : (int?)null;
    lock (store.Gate)
    {
        // Types 1 to 7, other than 4 and 5, need a value. Type 8 issue reports are never refused
        // as duplicates, and the duplicate check counts only pending requests (status 1) for the
        // same machine, or for none.
        if (type is >= 1 and <= 7 and not 4 and not 5 && string.IsNullOrEmpty(input.Str("value")))
            return Fail("catalog.invalid_value", "The request holds no value for its service.");
        if (money.ServiceRequests.Any(r => r.UserId == user.Id && r.Type == type && r.MachineId == machineId && r.Status == 1 && type != 8))
            return Fail("catalog.extra_service_already_exists", "The same request is already pending.");
        money.ServiceRequests.Add(new ServiceRequest(store.NextId(), user.Id, type, machineId, input.Str("value"), input.Str("note"), DateTime.UtcNow));
    }
    return Ok(null);
});

// Staking: the campaigns and periods are those a test adds; a stake moves points from the balance and an unstake
// gives them back. The reward is the real server's to pay when a stake ends; none is paid here.
api.MapMethods("/staking/campaigns", getOrPost, async (HttpRequest req) =>
{
    if (await Bearer(req) is null) return Unauthorized();
    lock (store.Gate)
        return Ok(staking.Campaigns.Select(c => new { id = c.Id, name = c.Name, minimumAmount = c.MinimumAmount, startsAt = c.CreatedAt, createdAt = c.CreatedAt, lastModifiedAt = c.CreatedAt, active = true }).ToList());
});

foreach (var path in new[] { "/staking/policy", "/staking/time" })
    api.MapMethods(path, getOrPost, async (HttpRequest req) =>
    {
        if (await Bearer(req) is null) return Unauthorized();
        lock (store.Gate)
            return Ok(staking.Policies.Select(p => new { numberOfMonth = p.NumberOfMonth, interestRate = p.InterestRate, fromAmount = 0, limitToAmount = 0, typeOfStaking = 1 }).ToList());
    });

api.MapMethods("/staking/balance", getOrPost, async (HttpRequest req) =>
{
    var user = await Bearer(req);
    if (user is null) return Unauthorized();
    lock (store.Gate) return Ok(new { balance = staking.Stakes.Where(s => s.UserId == user.Id && !s.IsEnded).Sum(s => s.Amount), kind = "staking" });
});

api.MapMethods("/staking/transactions", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var pageIndex = Math.Max(0, input.Int("pageIndex") ?? 0);
    var pageSize = input.Int("pageSize") is > 0 and var size ? size : int.MaxValue;
    lock (store.Gate)
    {
        var mine = staking.Stakes.Where(s => s.UserId == user.Id).ToList();
        var sorted = Same(input.Str("directionSort"), "ASC") ? mine.OrderBy(s => s.StartDate) : mine.OrderByDescending(s => s.StartDate);
        var items = sorted.Skip((int)Math.Min(int.MaxValue, (long)pageIndex * pageSize)).Take(pageSize).Select(s => new
        {
            id = s.Id, campaignId = s.CampaignId, amount = s.Amount, interestRate = s.InterestRate, timeStaking = s.Months,
            startDate = s.StartDate, endDate = s.EndDate, estimatedEarning = s.Amount * (decimal)s.InterestRate / 100 * s.Months / 12,
            isEnded = s.IsEnded, isCanceled = s.IsCanceled, createdAt = s.StartDate, kind = "stake",
        }).ToList();
        return Ok(new { stakingPage = 1, items, total = mine.Count });
    }
});

api.MapPost("/staking/stake", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var amount = input.Decimal("amount") ?? 0;
    lock (store.Gate)
    {
        var campaign = staking.Campaigns.FirstOrDefault(c => c.Id == input.Int("campaignId"));
        var policy = staking.Policies.FirstOrDefault(p => p.NumberOfMonth == input.Int("stakingTime"));
        if (campaign is null || policy is null) return Fail("staking.not_found", "No such campaign or staking period.");
        if (amount <= 0 || amount < campaign.MinimumAmount) return Fail("staking.amount_too_small", "The amount is below the campaign's minimum.");
        if (user.Balance < amount) return Fail("staking.balance_not_enough", "The balance does not cover the amount.");
        user.Balance -= amount;
        staking.Stakes.Add(new Stake { UserId = user.Id, CampaignId = campaign.Id, Amount = amount, InterestRate = policy.InterestRate, Months = policy.NumberOfMonth });
    }
    await events.BalanceChanged(user);
    return Ok(null);
});

api.MapPost("/staking/unstake", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    lock (store.Gate)
    {
        var stake = staking.Stakes.FirstOrDefault(s => s.UserId == user.Id && s.Id.ToString() == input.Str("transId")?.ToLowerInvariant());
        if (stake is null || stake.IsEnded) return Fail("staking.not_found", "No running stake with this id.");
        stake.IsCanceled = true;
        user.Balance += stake.Amount;
    }
    await events.BalanceChanged(user);
    return Ok(null);
});

// Support chat history: the user's conversations (of one day with filterDate), newest activity first, and the
// messages of one conversation, oldest first.
api.MapMethods("/chat/conversations", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var day = DateTime.TryParse(input.Str("filterDate"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var d) ? d.Date : (DateTime?)null;
    lock (store.Gate)
        return Ok(support.Conversations
            .Where(c => c.UserId == user.Id)
            .Select(c => (c, last: c.Messages.Count > 0 ? c.Messages[^1] : null))
            .Where(x => day is null || (x.last?.CreatedAt ?? x.c.CreatedAt).Date == day)
            .OrderByDescending(x => x.last?.CreatedAt ?? x.c.CreatedAt)
            .Select(x => new { id = x.c.Id.ToString(), lastMessage = x.last?.Body ?? "", lastActivityAt = x.last?.CreatedAt ?? x.c.CreatedAt, status = 1, createdAt = x.c.CreatedAt })
            .ToList());
});

api.MapMethods("/chat", getOrPost, async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var pageIndex = Math.Max(0, input.Int("pageIndex") ?? 0);
    var pageSize = input.Int("pageSize") is > 0 and var size ? size : int.MaxValue;
    lock (store.Gate)
    {
        var conversation = support.Conversations.FirstOrDefault(c => c.UserId == user.Id && c.Id.ToString() == input.Str("conversationId"));
        if (conversation is null) return Fail("chat.not_found", "No such conversation.");
        return Ok(conversation.Messages.Skip((int)Math.Min(int.MaxValue, (long)pageIndex * pageSize)).Take(pageSize).Select(m => new
        {
            id = m.Id, body = m.Body, conversationId = conversation.Id, messageType = m.IsUser ? 0 : 1, status = 0, createdAt = m.CreatedAt, isUser = m.IsUser,
            attachments = m.AttachmentUrls.Select((url, i) => new { id = i + 1, message_id = m.Id, data_url = url }).ToList(),
        }).ToList());
    }
});

// The gateway's page: this stand-in takes no payment.
app.MapGet("/pay/{code}", (string code) => Results.Content(
    $"<html><body><p>Payment {System.Net.WebUtility.HtmlEncode(code)}: no payment is taken here.</p></body></html>", "text/html"));

// ---- Test-only routes: the only way to change state that the client cannot change itself ----

var test = app.MapGroup("/_test");

// A job's progress, as the image host would report it: {jobId, status, totalFile, fileTransferred, totalByte, byteTransferred}.
test.MapPost("/transfer-with-image/progress", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    lock (store.Gate)
    {
        var job = transfers.Jobs.FirstOrDefault(j => j.Id == input.Int("jobId"));
        if (job is null) return Fail("transfer.job_not_found", "No such job.", 404);
        job.Status = input.Int("status") ?? job.Status;
        job.TotalFile = input.Int("totalFile") ?? job.TotalFile;
        job.FileTransferred = input.Int("fileTransferred") ?? job.FileTransferred;
        job.TotalByte = input.Int("totalByte") ?? job.TotalByte;
        job.ByteTransferred = input.Int("byteTransferred") ?? job.ByteTransferred;
        job.LastModifiedAt = DateTime.UtcNow;
        if (job.Status == TransferJob.Done && JsonNode.Parse(job.Data) is JsonArray items)
            foreach (var item in items.OfType<JsonObject>())
            {
                var source = item["SourceFile"]?.GetValue<string>() ?? "";
                // The new entry is the destination folder plus the last segment of the source.
                // SourceFile "/data/in/" with DestFile "/z" stores "/z/in". Entries get size 0, so
                // get-image-size stays 0 for copied files.
                transfers.Image(job.MachineId).Entries[Under(item["DestFile"]?.GetValue<string>() ?? "/", source.TrimEnd('/')[(source.TrimEnd('/').LastIndexOf('/') + 1)..])] =
                    (item["SourceIsFolder"]?.GetValue<bool>() == true, 0, DateTime.UtcNow);
            }
        return Ok(JobJson(job));
    }
});

// An account's region, as the server's staff would move it: {userName, countryCode, international}.
test.MapPost("/region", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    lock (store.Gate)
    {
        user.CountryCode = input.Str("countryCode");
        user.International = input.Str("international") == "true";
    }
    return Ok(UserJson(user));
});

// A sync job's progress, as the machine's sync agent would report it: {jobId, status, step, progress}; published to the user.
test.MapPost("/sync-progress", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    SyncJob? job;
    User? user;
    lock (store.Gate)
    {
        job = transfers.SyncJobs.FirstOrDefault(j => j.Id == input.Int("jobId"));
        user = store.Users.FirstOrDefault(u => u.Id == job?.UserId);
        if (job is not null)
        {
            job.Status = input.Int("status") ?? job.Status;
            job.Progress = input.Str("progress") ?? job.Progress;
        }
    }
    if (job is null || user is null) return Fail("sync.job_not_found", "No such sync job.", 404);
    await events.DiskSyncProgress(user, job, input.Int("step") ?? 0);
    return Ok(true);
});

test.MapPost("/notifications", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    Notification note;
    int unseen;
    lock (store.Gate)
    {
        note = new Notification
        {
            Id = store.NextId(), UserId = user.Id, Category = input.Int("category") ?? 4,
            Title = input.Str("title") ?? "", Body = input.Str("body") ?? "", MachineId = input.Int("machineId"),
        };
        store.Notifications.Add(note);
        unseen = Unseen(user);
    }
    await events.NotificationChanged(user, unseen, note.Id);
    return Ok(NotificationJson(note));
});

test.MapPost("/packages", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var package = new Package
    {
        Id = input.Str("id") ?? "", Name = input.Str("name") ?? "", GpuCount = input.Int("gpuCount") ?? 1, GpuCode = input.Str("gpuCode") ?? "",
        PriceHour = input.Decimal("priceHour") ?? 0, MinimumBoot = input.Decimal("minimumBoot") ?? 0,
        OsId = input.Int("osId") ?? 1, OsName = input.Str("osName") ?? "", OsVersion = input.Str("osVersion") ?? "", OsBuild = input.Str("osBuild") ?? "",
        MasterId = input.Int("masterId") ?? 1, MasterName = input.Str("masterName") ?? "",
    };
    lock (store.Gate) machines.Packages.Add(package);
    return Ok(new { id = package.Id });
});

// A machine's status as the server changes it on its own (e.g. a shutdown): stored and sent as a realtime event.
test.MapPost("/machine-status", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    RentedMachine? machine;
    lock (store.Gate)
    {
        machine = machines.Machines.FirstOrDefault(m => m.Id == input.Int("machineId"));
        if (machine is null) return Fail("rental.machine_not_found", "No such machine.");
        machine.Status = input.Int("status") ?? machine.Status;
    }
    await events.MachineStatusChanged(machine.UserId, machine.Id, machine.Status);
    return Ok(null);
});

// Marks a machine's software licence paid (the only way it can be switched on).
test.MapPost("/software-license", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    lock (store.Gate)
    {
        var machine = machines.Machines.FirstOrDefault(m => m.Id == input.Int("machineId"));
        if (machine is null) return Fail("rental.machine_not_found", "No such machine.", 404);
        machine.SoftwareLicenseId = input.Int("softwareLicenseId") ?? machine.SoftwareLicenseId;
        machine.SoftwareLicensePaid = true;
        return Ok(new { machineId = machine.Id, softwareLicenseId = machine.SoftwareLicenseId });
    }
});

test.MapPost("/balance", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    lock (store.Gate)
    {
        user.Balance = input.Decimal("balance") ?? user.Balance;
        user.ExtraBalance = input.Decimal("extraBalance") ?? user.ExtraBalance;
    }
    await events.BalanceChanged(user);
    return Ok(UserJson(user));
});

test.MapPost("/two-factor", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    var code = input.Str("code");
    lock (store.Gate) user.TwoFactorCode = string.IsNullOrEmpty(code) ? null : code;
    return Ok(new { userName = user.UserName, twoFactorEnabled = user.TwoFactorCode is not null });
});

test.MapPost("/login-banners", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var now = DateTime.UtcNow;
    var banner = new Banner(store.NextId(), input.Str("title") ?? "", input.Str("body"), input.Str("imageUrl"),
        input.Str("link"), now.AddMinutes(-1), now.AddDays(1));
    lock (store.Gate) store.Banners.Add(banner);
    return Ok(banner);
});

// A released version in the update feed: {version, description, important, changes: [text]}.
test.MapPost("/releases", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var version = input.Str("version") ?? "";
    var changes = input.Node("changes") is JsonArray list ? list.Select(c => new { title = c?.ToString() ?? "" }).ToList() : [];
    lock (store.Gate)
    {
        releases.Add(new
        {
            id = store.NextId(), version, description = input.Str("description") ?? "", important = input.Str("important") == "true",
            changeLog = new { title = version, released = DateTime.UtcNow, details = changes },
        });
        newestRelease = version;
    }
    return Ok(new { version });
});

test.MapPost("/billing", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    var ended = DateTime.UtcNow;
    var hours = input.Decimal("hours") ?? 1;
    Charge charge;
    lock (store.Gate)
    {
        var machine = machines.Machines.FirstOrDefault(m => m.Id == input.Int("machineId"));
        var id = store.NextId();
        charge = new Charge
        {
            Id = id, UserId = user.Id, Code = input.Str("code") ?? $"B{id:D6}", MachineId = input.Int("machineId"),
            MachineName = input.Str("machineName") ?? machine?.Name ?? "", PackageName = input.Str("packageName") ?? machine?.Package.Name,
            Amount = input.Decimal("amount") ?? 0, Bonus = input.Decimal("bonus") ?? 0, PriceHour = input.Decimal("priceHour") ?? 0,
            StartedAt = ended.AddHours(-(double)hours), EndedAt = ended,
        };
        money.Charges.Add(charge);
    }
    return Ok(ChargeJson(charge));
});

test.MapPost("/payments/paid", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    lock (store.Gate)
    {
        var payment = money.Payments.FirstOrDefault(p => p.UserId == user.Id && p.Code == input.Str("code") && p.Status == 3);
        if (payment is null) return Fail("test.payment_not_found", "No such unpaid payment.", 404);
        payment.Status = 1;
        user.Balance += payment.Points;
    }
    await events.BalanceChanged(user);
    return Ok(null);
});

test.MapPost("/coupons", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var coupon = new Coupon(input.Str("code") ?? "", input.Decimal("points") ?? 0);
    lock (store.Gate) money.Coupons.Add(coupon);
    return Ok(coupon);
});

test.MapPost("/promotion-popup", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    lock (store.Gate) money.PromotionPopup = input.Str("imageUrl") is { } url ? (input.Int("id") ?? 1, input.Str("title") ?? "", url) : null;
    return Ok(null);
});

test.MapPost("/vouchers", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    lock (store.Gate)
    {
        var voucher = new Voucher(store.NextId(), input.Str("code") ?? "", input.Decimal("points") ?? 0, input.Int("type") ?? 0,
            input.Int("referenceType"), input.Str("referenceId"), input.Str("referenceParams"), input.Node("questions")?.DeepClone());
        money.Vouchers.Add(voucher);
        return Ok(VoucherJson(voucher));
    }
});

test.MapPost("/creditback", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    Creditback entry;
    lock (store.Gate)
    {
        entry = new Creditback(store.NextId(), user.Id, input.Decimal("amount") ?? 0, input.Str("note") ?? "", DateTime.UtcNow);
        money.Creditbacks.Add(entry);
    }
    return Ok(entry);
});

test.MapPost("/staking", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var periods = (input.Node("periods") as System.Text.Json.Nodes.JsonArray ?? []).Select(n => new StakePolicy((int?)n?["numberOfMonth"] ?? 1, (double?)n?["interestRate"] ?? 0)).ToList();
    lock (store.Gate)
    {
        var campaign = new StakeCampaign(store.NextId(), input.Str("name") ?? "", input.Decimal("minimumAmount") ?? 0, DateTime.UtcNow);
        staking.Campaigns.Add(campaign);
        staking.Policies.AddRange(periods);
        return Ok(new { campaign.Id, periods = staking.Policies.Count });
    }
});

test.MapPost("/chat", async (HttpRequest req) =>
{
    var input = await Input.Read(req);
    var user = TestUser(input);
    if (user is null) return Fail("test.user_not_found", "No such user.", 404);
    var at = input.Node("at") is { } node ? node.GetValue<DateTime>().ToUniversalTime() : DateTime.UtcNow;
    lock (store.Gate)
    {
        // Messages are timed one minute apart from the given start, so their order is the order in
        // the test's list.
        var messages = (input.Node("messages") as System.Text.Json.Nodes.JsonArray ?? []).Select((n, i) => new ChatMessage(
            store.NextId(), (string?)n?["body"] ?? "", (bool?)n?["isUser"] ?? false, at.AddMinutes(i),
            (n?["attachments"] as System.Text.Json.Nodes.JsonArray ?? []).Select(a => (string?)a ?? "").ToList())).ToList();
        var conversation = new ChatConversation(store.NextId(), user.Id, at, messages);
        support.Conversations.Add(conversation);
        return Ok(new { id = conversation.Id });
    }
});

app.Run();

// ---- Helpers ----

IResult Ok(object? data) => Results.Json(new { success = true, data, error = (object?)null, apiVersion = "2" });

IResult Fail(string code, string message, int status = 200) =>
    Results.Json(new { success = false, data = (object?)null, error = new { code, message }, apiVersion = "2" }, statusCode: status);

IResult Unauthorized() => Fail("auth.unauthorized", "The access token is missing, invalid or expired.", 401);

static bool Same(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

// The Authorization header wins; the client's default bodies also carry AccessToken, which is read when
// the header holds none.
async Task<User?> Bearer(HttpRequest req, Input? input = null)
{
    var header = req.Headers.Authorization.ToString();
    // A header such as "Bearer abc" yields "abc". A header with any other scheme counts as empty
    // and falls through to the body's accessToken.
    var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
    if (token.Length == 0)
        token = (input ?? await Input.Read(req)).Str("accessToken") ?? "";
    var id = tokens.Validate(token);
    lock (store.Gate) return id is null ? null : store.Users.FirstOrDefault(u => u.Id == id);
}

User? TestUser(Input input)
{
    var id = input.Int("userId");
    lock (store.Gate)
        return id is not null ? store.Users.FirstOrDefault(u => u.Id == id) : store.FindUser(input.Str("userName"));
}

// A test's fixed code, or the current authenticator code of the secret the settings handed out.
static bool TwoFactorCodeOk(User user, string? code) =>
    !string.IsNullOrEmpty(code) && (code == user.TwoFactorCode || user.TwoFactorSecret is { } secret
        && new OtpNet.Totp(OtpNet.Base32Encoding.ToBytes(secret)).VerifyTotp(code, out _, OtpNet.VerificationWindow.RfcSpecifiedNetworkDelay));

int Unseen(User user) => store.Notifications.Count(n => n.UserId == user.Id && !n.Read);

object Session(User user)
{
    var (access, expiresAt) = tokens.Issue(user, tokens.AccessLifetime, "access");
    var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    lock (store.Gate) store.RefreshTokens[refresh] = (user.Id, DateTime.UtcNow.AddDays(30));
    return new { result = 1, accessToken = access, refreshToken = refresh, expiresAt, nats = NatsSession(user), user = UserJson(user) };
}

object NatsSession(User user)
{
    // One hour: the client renews five minutes before expiresAt, so a shorter session would spin.
    var (jwt, expiresAt) = tokens.Issue(user, TimeSpan.FromHours(1), "nats");
    return new { url = events.Url, jwt, subscribe = $"desktop.user.{user.Id}.>", expiresAt };
}

// s3rver takes one fixed key pair, so the session hands it on as is; each user gets its own repository.
object StorageSession(User user) => new
{
    accessKeyId = config["S3_ACCESS_KEY"] ?? "", secretAccessKey = config["S3_SECRET_KEY"] ?? "", sessionToken = "",
    bucket = config["S3_BUCKET"] ?? "", repository = user.UserName, endpoint = config["S3_ENDPOINT"] ?? "",
    cloudflare = false, expiresAt = DateTimeOffset.UtcNow.AddHours(1),
};

// affiliateId is the user's own referral id (the user name here), which a new user enters on registering.
static object UserJson(User u) => new
{
    id = u.Id, userName = u.UserName, email = u.Email, phone = u.Phone, countryCode = u.CountryCode, international = u.International,
    fullName = u.FullName, gender = u.Gender, birthday = u.Birthday, profilePhoto = u.ProfilePhoto,
    affiliateId = u.UserName, status = 1, isPrime = false, balance = u.Balance, extraBalance = u.ExtraBalance,
    // The client reads the registration time as milliseconds since the Unix epoch.
    registerAt = new DateTimeOffset(u.CreatedAt).ToUnixTimeMilliseconds(),
};

async Task<IResult> TransactionPage(HttpRequest req, Func<Payment, bool> kind)
{
    var input = await Input.Read(req);
    var user = await Bearer(req, input);
    if (user is null) return Unauthorized();
    var pageIndex = Math.Max(0, input.Int("pageIndex") ?? 0);
    var pageSize = input.Int("pageSize") is > 0 and var size ? size : int.MaxValue;
    // type 2: paid only; 3: not paid (cancelled, incomplete, failed).
    var type = input.Int("type") ?? 1;
    lock (store.Gate)
    {
        // Type 2 keeps only paid entries, and type 3 keeps only unpaid ones (status other than 1).
        // Any other type, including the default 1, keeps all of the chosen kind.
        var mine = money.Payments.Where(p => p.UserId == user.Id && kind(p) && (type == 2 ? p.Status == 1 : type != 3 || p.Status != 1)).ToList();
        var sorted = Same(input.Str("directionSort"), "ASC") ? mine.OrderBy(p => p.Id) : mine.OrderByDescending(p => p.Id);
        return Ok(new
        {
            items = sorted.Skip((int)Math.Min(int.MaxValue, (long)pageIndex * pageSize)).Take(pageSize).Select(p => new
            {
                transactionId = p.Code, code = p.Code, type = 1, status = p.Status, amount = p.IsCoupon ? p.Bonus : p.Amount,
                extraAmount = p.Bonus, paymentMethodId = p.Method, details = p.Details, createdAt = p.CreatedAt,
                payUrl = p.Status == 3 ? p.PayUrl : null, expiresAt = p.ExpiresAt,
            }).ToList(),
            total = mine.Count,
        });
    }
}

DeveloperApi Developer(User user) =>
    money.Developer.TryGetValue(user.Id, out var dev) ? dev : money.Developer[user.Id] = new DeveloperApi();

object DeveloperJson(User user)
{
    var dev = Developer(user);
    return new { enabled = dev.Enabled, token = dev.Token, restrictions = dev.Restrictions.ToList() };
}

static object ChargeJson(Charge c) => new
{
    id = c.Id, code = c.Code, machineId = c.MachineId, machineName = c.MachineName, amountCharged = c.Amount,
    bonusPointCharged = c.Bonus, priceHour = c.PriceHour, fixedRental = false, period = 0, packageName = c.PackageName,
    packageDescription = string.Join(" · ", new[] { c.MachineName, c.PackageName }.Where(n => !string.IsNullOrEmpty(n))),
    serviceType = 1, startedAt = c.StartedAt, endedAt = c.EndedAt,
};

static object NotificationJson(Notification n) => new
{
    id = n.Id, notificationId = n.Category, title = n.Title, body = n.Body, read = n.Read, seen = n.Read,
    createdAt = n.CreatedAt, machineId = n.MachineId,
};
