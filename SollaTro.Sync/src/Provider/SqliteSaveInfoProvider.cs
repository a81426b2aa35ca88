/*
 * Persists a single row of sync login details in a SQLite database, by default info.db in the
 * config directory. The table's Id = 1 check keeps it to one row. The constructor creates the
 * directory and table and adds the RefreshToken and AccessExpiresAt columns where they are
 * missing. The password and refresh token are encrypted with AES_Encryption under a random hex key
 * stored in .info.key beside the database. Writers upsert or update row 1 and catch their own
 * failures, logging some. GetSaveInfo decrypts on read and rewrites legacy plain-text passwords as
 * ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SollaTro.Core.Common;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Interface;
using SollaTro.Sync.Util;
using Microsoft.Data.Sqlite;

namespace SollaTro.Sync.Provider
{
    public class SqliteSaveInfoProvider : ISaveInfoProvider
    {
        private readonly string _dbPath;
        /// <summary>
        /// Lazy, so the key file is read or created only on the first encrypt or decrypt, not when
        /// the database is opened.
        /// </summary>
        private readonly Lazy<string> _encryptionKey;

        public SqliteSaveInfoProvider(string dbPath = null)
        {
            _dbPath = dbPath ?? Path.Combine(AppPaths.GetConfigDirectory(), "info.db");

            var directory = Path.GetDirectoryName(_dbPath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // For a bare file name GetDirectoryName returns an empty string, which ?? does not
            // replace, so Path.Combine gives ".info.key" relative to the working directory. The
            // config directory is used only when it returns null.
            _encryptionKey = new Lazy<string>(() => LoadOrCreateEncryptionKey(directory ?? AppPaths.GetConfigDirectory()));
            // Running in the constructor lets every later query assume the Info table and both
            // added columns exist.
            EnsureSchema();
        }

        /// <summary>
        /// A stored key is reused only when its trimmed text is exactly 64 characters, the length
        /// GenerateKeyHex produces from 32 bytes. A missing file or any other length, such as a
        /// 63-character key, makes a new key that overwrites the file. Values encrypted under the
        /// old key then fail to decrypt.
        /// </summary>
        private static string LoadOrCreateEncryptionKey(string directory)
        {
            var keyPath = Path.Combine(directory, ".info.key");
            if (File.Exists(keyPath))
            {
                var existing = File.ReadAllText(keyPath).Trim();
                if (existing.Length == 64)
                {
                    return existing;
                }
            }

            var key = GenerateKeyHex();
            File.WriteAllText(keyPath, key);

            // Outside Windows the file is narrowed to owner read and write; if that throws, the
            // key is still returned with the mode it was created with.
            if (!OperatingSystem.IsWindows())
            {
                try
                {
                    File.SetUnixFileMode(keyPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }
                catch (Exception)
                {
                }
            }

            return key;
        }

        /// <summary>
        /// Draws 32 random bytes as 64 lowercase hex characters and redraws while any byte is 0x00.
        /// A draw is rejected with probability 1 − (255/256)^32, about 11.8%, so retries are few.
        /// </summary>
        private static string GenerateKeyHex()
        {
            Span<byte> keyBytes = stackalloc byte[32];
            string hex;
            do
            {
                RandomNumberGenerator.Fill(keyBytes);
                hex = Convert.ToHexString(keyBytes).ToLowerInvariant();
            } while (HasZeroByteBlock(hex));

            return hex;
        }

        /// <summary>
        /// Steps two characters at a time, so only aligned byte pairs count. "1002" splits into
        /// "10" and "02" and does not match, while "0010" matches on its first pair. The input
        /// needs an even length for hex[i + 1] to stay in range.
        /// </summary>
        private static bool HasZeroByteBlock(string hex)
        {
            for (var i = 0; i < hex.Length; i += 2)
            {
                if (hex[i] == '0' && hex[i + 1] == '0')
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null and empty input pass through unchanged, and callers choose the stored form:
        /// SaveInfo writes '' for a null password and DBNull for a null refresh token.
        /// </summary>
        private string EncryptPassword(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            return AES_Encryption.Instance.EncryptData(plainText, _encryptionKey.Value);
        }

        /// <summary>
        /// A value counts as ciphertext only if it base64url-decodes to more than 64 bytes. Since
        /// AES output comes in 16-byte blocks, that means 80 bytes or more, which any secret of 64
        /// or more UTF-8 bytes produces. Undecodable text returns false.
        /// </summary>
        private static bool LooksLikeCiphertext(string stored)
        {
            try
            {
                return Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(stored).Length > 64;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private (string Value, bool WasLegacy) ReadPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored))
            {
                return (stored, false);
            }

            // A value that decrypts under this key is ciphertext, however short its secret. One that
            // does not is legacy plain text, unless its length marks it as ciphertext under a lost key.
            try
            {
                return (AES_Encryption.Instance.DecryptData(stored, _encryptionKey.Value), false);
            }
            catch (Exception)
            {
                // For example, "abc123" decodes to 4 bytes, which is not a whole AES block, so
                // decryption throws. Since 4 ≤ 64, it comes back as (stored, true), marked legacy.
                // A long value under a lost key instead yields (null, false).
                return LooksLikeCiphertext(stored) ? (null, false) : (stored, true);
            }
        }

        private string ConnectionString => $"Data Source={_dbPath}";

        private void EnsureSchema()
        {
            using (var connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS Info (
    Id INTEGER PRIMARY KEY CHECK (Id = 1),
    UserId TEXT,
    Username TEXT,
    Password TEXT,
    Token TEXT,
    TranferType INTEGER,
    Json TEXT
);";
                    command.ExecuteNonQuery();
                    EnsureColumn(connection, "RefreshToken", "TEXT");
                    EnsureColumn(connection, "AccessExpiresAt", "TEXT");
                }
            }
        }

        private static void EnsureColumn(SqliteConnection connection, string name, string type)
        {
            using (var pragmaCommand = connection.CreateCommand())
            {
                pragmaCommand.CommandText = "PRAGMA table_info(Info);";
                using (var reader = pragmaCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (string.Equals(reader.GetString(1), name, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                    }
                    reader.Close();

                    using (var addCommand = connection.CreateCommand())
                    {
                        addCommand.CommandText = $"ALTER TABLE Info ADD COLUMN {name} {type};";
                        addCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts row 1 and replaces every credential column, including Token and both refresh
        /// fields, but leaves Json untouched. The expiry is stored as round-trip "O" text with its
        /// offset so GetSaveInfo can parse it back. Failures are logged, not thrown.
        /// </summary>
        public void SaveInfo(string userId, string username, string password, string token, EnumTranferServerType tranferServerType, string refreshToken = null, DateTimeOffset? accessExpiresAt = null)
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = @"INSERT INTO Info (Id, UserId, Username, Password, Token, TranferType, RefreshToken, AccessExpiresAt)
VALUES (1, $userId, $username, $password, $token, $tranferType, $refreshToken, $accessExpiresAt)
ON CONFLICT(Id) DO UPDATE SET
    UserId = excluded.UserId,
    Username = excluded.Username,
    Password = excluded.Password,
    Token = excluded.Token,
    TranferType = excluded.TranferType,
    RefreshToken = excluded.RefreshToken,
    AccessExpiresAt = excluded.AccessExpiresAt;";
                        command.Parameters.AddWithValue("$userId", userId);
                        command.Parameters.AddWithValue("$username", username);
                        command.Parameters.AddWithValue("$password", EncryptPassword(password) ?? string.Empty);
                        command.Parameters.AddWithValue("$token", token);
                        command.Parameters.AddWithValue("$tranferType", (int)tranferServerType);
                        command.Parameters.AddWithValue("$refreshToken", (object)EncryptPassword(refreshToken) ?? DBNull.Value);
                        command.Parameters.AddWithValue("$accessExpiresAt", accessExpiresAt.HasValue ? (object)accessExpiresAt.Value.ToString("O") : DBNull.Value);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(SqliteSaveInfoProvider), "Persisting sync credentials failed.", ex);
            }
        }

        /// <summary>
        /// On the first insert only Json is set and the other columns stay NULL, which GetSaveInfo
        /// reads as nulls and an SFTP transfer type. After that, only Json changes.
        /// </summary>
        public void SaveInfo(string json)
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = @"INSERT INTO Info (Id, Json) VALUES (1, $json)
ON CONFLICT(Id) DO UPDATE SET Json = excluded.Json;";
                        command.Parameters.AddWithValue("$json", json);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(SqliteSaveInfoProvider), "Persisting sync credentials failed.", ex);
            }
        }

        /// <summary>
        /// Blanks the password to '', the same value SaveInfo writes for a null password, and nulls
        /// the refresh token while keeping the access token and expiry.
        /// </summary>
        public void ForgetAccountSecrets()
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "UPDATE Info SET Password = '', RefreshToken = NULL WHERE Id = 1;";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(SqliteSaveInfoProvider), "Clearing stored account secrets failed.", ex);
            }
        }

        public void ForgetSavedUsername()
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "UPDATE Info SET Username = '' WHERE Id = 1;";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(SqliteSaveInfoProvider), "Clearing the saved username failed.", ex);
            }
        }

        /// <summary>
        /// Clears all three token fields but keeps the user id, username and password; exceptions
        /// are caught without logging.
        /// </summary>
        public void RemoveToken()
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "UPDATE Info SET Token = NULL, RefreshToken = NULL, AccessExpiresAt = NULL WHERE Id = 1;";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Replaces only the access token, stored unencrypted, and leaves the refresh token and
        /// expiry as they were.
        /// </summary>
        public void UpdateToken(string newToken)
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "UPDATE Info SET Token = $token WHERE Id = 1;";
                        command.Parameters.AddWithValue("$token", newToken);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// All three fields are overwritten even when null arguments are passed. Like the other
        /// UPDATEs, it changes nothing if row 1 was never inserted.
        /// </summary>
        public void UpdateTokens(string accessToken, string refreshToken, DateTimeOffset? accessExpiresAt)
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = @"UPDATE Info SET
    Token = $token,
    RefreshToken = $refreshToken,
    AccessExpiresAt = $accessExpiresAt
WHERE Id = 1;";
                        command.Parameters.AddWithValue("$token", accessToken);
                        command.Parameters.AddWithValue("$refreshToken", (object)EncryptPassword(refreshToken) ?? DBNull.Value);
                        command.Parameters.AddWithValue("$accessExpiresAt", accessExpiresAt.HasValue ? (object)accessExpiresAt.Value.ToString("O") : DBNull.Value);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null when row 1 is missing or any step throws. The password may come back null
        /// if it was encrypted under a lost key. The refresh token is decrypted the same way, but
        /// its legacy flag is ignored. An unparsable expiry stays null.
        /// </summary>
        public InfoObject GetSaveInfo()
        {
            try
            {
                using (var connection = new SqliteConnection(ConnectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT UserId, Username, Password, Token, TranferType, Json, RefreshToken, AccessExpiresAt FROM Info WHERE Id = 1;";
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                string passwordPlain;
                                var passwordWasLegacy = false;
                                if (!reader.IsDBNull(2))
                                {
                                    var (value, wasLegacy) = ReadPassword(reader.GetString(2));
                                    passwordPlain = value;
                                    passwordWasLegacy = wasLegacy;
                                }
                                else
                                {
                                    passwordPlain = null;
                                }

                                string refreshTokenPlain = null;
                                var storedRefreshToken = reader.FieldCount > 6 && !reader.IsDBNull(6) ? reader.GetString(6) : null;
                                if (!string.IsNullOrEmpty(storedRefreshToken))
                                {
                                    var (value, _) = ReadPassword(storedRefreshToken);
                                    refreshTokenPlain = value;
                                }

                                DateTimeOffset? accessExpiresAt = null;
                                if (reader.FieldCount > 7 && !reader.IsDBNull(7))
                                {
                                    var raw = reader.GetString(7);
                                    if (DateTimeOffset.TryParse(raw, out var parsed))
                                    {
                                        accessExpiresAt = parsed;
                                    }
                                }

                                var result = new InfoObject
                                {
                                    UserId = reader.IsDBNull(0) ? null : reader.GetString(0),
                                    Username = reader.IsDBNull(1) ? null : reader.GetString(1),
                                    Password = passwordPlain,
                                    Token = reader.IsDBNull(3) ? null : reader.GetString(3),
                                    TranferType = reader.IsDBNull(4) ? EnumTranferServerType.SFTP : (EnumTranferServerType)reader.GetInt32(4),
                                    Json = reader.IsDBNull(5) ? null : reader.GetString(5),
                                    RefreshToken = refreshTokenPlain,
                                    AccessExpiresAt = accessExpiresAt,
                                };
                                // The reader is closed first so the migration UPDATE can run on
                                // the same open connection.
                                reader.Close();

                                // Only a value read as legacy plain text is rewritten. A stored
                                // "abc123" is returned as is and replaced by its ciphertext, so
                                // the next read decrypts it.
                                if (passwordWasLegacy && !string.IsNullOrEmpty(passwordPlain))
                                {
                                    MigratePasswordToCiphertext(connection, passwordPlain);
                                }

                                return result;
                            }
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Runs on the caller's open connection. If it fails, the plain text stays stored and
        /// GetSaveInfo still returns the value it already read.
        /// </summary>
        private void MigratePasswordToCiphertext(SqliteConnection connection, string plainText)
        {
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "UPDATE Info SET Password = $password WHERE Id = 1;";
                    command.Parameters.AddWithValue("$password", EncryptPassword(plainText) ?? string.Empty);
                    command.ExecuteNonQuery();
                }
            }
            catch { }
        }

        /// <summary>
        /// The constructor's EnsureSchema opens the database and so creates the file, so this is
        /// true after construction unless the file is later removed.
        /// </summary>
        public bool CheckDbExist()
        {
            return File.Exists(_dbPath);
        }
    }
}
