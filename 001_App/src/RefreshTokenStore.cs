using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Class to handle write and read access to the file system data needed to maintain Authentication Tokens
/// </summary>
internal sealed class RefreshTokenStore
    {
        private readonly string _refreshTokenDataFilePath;

        public RefreshTokenStore(string refreshTokenDataFilePath)
            {
            this._refreshTokenDataFilePath = refreshTokenDataFilePath;
            }

        /// <summary>
        /// Read the Refresh token file.
        /// </summary>
        /// <param name="userIdentifier">Key to ensure we are grabbing the right user id token.</param>
        /// <param name="refreshToken">The Refresh Token, if we can read it from the file.</param>
        /// <returns>True if we can successfully unprotect and decrypt the file we are seeking, False otherwise.</returns>
        public bool TryLoad(string userIdentifier, out string refreshToken)
            {
            // Stays null on every failure path, including a file whose stored user does not match.
            refreshToken = null;
            RefreshTokenData jsonData;
            try
                {
                // The whole file holds one record; a single user's token lives in it at a time
                // because Save overwrites it.
                using (var fileStream = new FileStream(this._refreshTokenDataFilePath, FileMode.Open))
                    {
                    using (var memoryStream = new MemoryStream())
                        {
                        fileStream.CopyTo(memoryStream);
                        var protectedData = memoryStream.ToArray();

                        // Current-user scope means only the same Windows account can decrypt; any
                        // other account, or a corrupt file, throws and lands in the general catch.
                        var unprotectedData = ProtectedData.Unprotect(protectedData, null, DataProtectionScope.CurrentUser);
                        
                        // ASCII must match the encoding used in Save, or the decrypted JSON will
                        // not parse.
                        var data = Encoding.ASCII.GetString(unprotectedData);

                        jsonData = JObject.Parse(data).ToObject<RefreshTokenData>();

                        // A file saved for another user is read and decrypted but returns false
                        // with no log entry.
                        if (jsonData.UserIdentifier == userIdentifier)
                            {
                            refreshToken = jsonData.RefreshToken;
                            return true;
                            }
                        }
                    }
                }
            catch (FileNotFoundException)
                {
                Logger.Warning(Constants.BadRefreshFile + this._refreshTokenDataFilePath + Constants.RefreshFileNotFound);
                }
            catch (Exception ex)
                {
                Logger.Error(Constants.BadRefreshDataReadout + ex.Message + Constants.InnerExceptionBoth + (ex.InnerException != null ? Constants.InnerExceptionTag + ex.InnerException.Message : String.Empty));
                }

            return false;
            }

        /// <summary>
        /// Write the Refresh token file (protected).
        /// </summary>
        /// <param name="userIdentifier">Key identifying the user the token belongs to.</param>
        /// <param name="refreshToken">The Refresh Token to store.</param>
        public void Save(string userIdentifier, string refreshToken)
            {
            try
                {
                // Serialized in the same shape TryLoad deserializes, with the user identifier
                // stored alongside the token.
                var jsonData = JsonConvert.SerializeObject(new RefreshTokenData(refreshToken, userIdentifier));

                var dataToProtect = Encoding.ASCII.GetBytes(jsonData);

                // Create truncates any existing file, replacing the previous user's token.
                using (var fileStream = new FileStream(this._refreshTokenDataFilePath, FileMode.Create))
                    {
                    // Failures are logged and swallowed, so callers cannot tell whether the token
                    // was stored.
                    _ = Protect(dataToProtect, null, DataProtectionScope.CurrentUser, fileStream);
                    }
                }
            catch (Exception ex)
                {
                Logger.Error(Constants.BadRefreshData + ex.Message + Constants.InnerExceptionBoth + (ex.InnerException != null ? Constants.InnerExceptionTag + ex.InnerException.Message : String.Empty));
                }

            return;
            }

        /// <summary>
        /// Encrypts the contents of serialized byte array via the Protected Data API.
        /// </summary>
        /// <param name="unprotectedData">The data being encrypted</param>
        /// <param name="optionalEntropy">Byte array representing additional entropy to be used during encryption.</param>
        /// <param name="scope">The Data Protection Scope to use during cryptography.</param>
        /// <param name="stream">The stream to which we are writing the encrypted data.</param>
        private static int Protect(byte[] unprotectedData, byte[] optionalEntropy, DataProtectionScope scope, Stream stream)
            {
            // Rejects null or empty input before encryption, so an empty record is never written.
            if (unprotectedData == null)
                {
                throw new ArgumentNullException("dataToStore");
                }

            if (unprotectedData.Length == 0)
                {
                throw new ArgumentException("notEmpty", "dataToStore");
                }

            if (stream == null)
                {
                throw new ArgumentNullException("fileStream");
                }

            var totalLength = 0;
            // Encrypted with the given entropy and scope; TryLoad unprotects with no entropy and
            // the current-user scope, so Save must keep passing those.
            var encryptedBytes = ProtectedData.Protect(unprotectedData, optionalEntropy, scope);

            if (stream.CanWrite)
                {
                if (encryptedBytes != null)
                    {
                    stream.Write(encryptedBytes, 0, encryptedBytes.Length);
                    totalLength = encryptedBytes.Length;
                    }
                }

            // Returns the number of bytes written, or 0 if the stream cannot be written.
            return totalLength;
            }

        /// <summary>
        /// Internal class based on serialization of refresh token file data
        /// </summary>
        private class RefreshTokenData
            {
            /// <summary>
            /// Argument order is token then identifier, the reverse of Save's parameters.
            /// </summary>
            public RefreshTokenData(string refreshToken, string userIdentifier)
                {
                this.RefreshToken = refreshToken;
                this.UserIdentifier = userIdentifier;
                }

            public string RefreshToken { get; private set; }

            public string UserIdentifier { get; private set; }
            }
        }
