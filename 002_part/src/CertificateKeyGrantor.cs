/*
 * Grants the runtime account read access to a certificate's RSA private key file on Windows by
 * finding that file on disk and adding an allow rule to its access control list. GrantKeyAccess
 * first tries the certificate it is given, then tries the copy in the LocalMachine personal store
 * with the same thumbprint that has a private key. TryGrantReadAccess relies on
 * TryGetPrivateKeyPath, which turns a CNG key's unique name or a CSP container name into a file
 * path. TryFindKeyFile probes one or two directories under the common application data folder in
 * order. Missing keys and ACL errors are logged and returned as false.
 */
using BrandingResources;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

[SupportedOSPlatform("windows")]
public sealed class CertificateKeyGrantor : CertificateValidator
{
    private ILogger<CertificateKeyGrantor> logger;
    /// <summary>
    /// Read once at construction and wrapped in an NTAccount inside the try block of
    /// TryGrantReadAccess, so an error from resolving or applying this name is logged there and
    /// reported as false.
    /// </summary>
    private readonly string runtimeAccountName; // Runtime account name for permission granting

    public CertificateKeyGrantor(ILogger<CertificateKeyGrantor> perrResolver)
    {
        this.logger = perrResolver;
        this.runtimeAccountName = AppResources.RuntimeAccountServiceName;
    }

    /// <summary>
    /// Returns true as soon as one candidate's key file has the rule saved. When the first attempt
    /// fails, its error lines are already logged, so a later success through the store copy still
    /// leaves those entries behind.
    /// </summary>
    public bool GrantKeyAccess(X509Certificate2 certificate)
    {
        if (certificate == null)
        {
            logger.LogError(StringTable.Lookup(998832533));
            return false;
        }

        // First try the standard private key detection
        if (TryGrantReadAccess(certificate, out string keyFilePath))
        {
            logger.LogDebug(StringTable.Lookup(998832626), runtimeAccountName, keyFilePath);
            return true;
        }

        // If the certificate has access rights issues (ACL), try to grant access after finding it in store
        X509Certificate2 storeCertificate = FindInStore(certificate.Thumbprint);
        if (storeCertificate != null)
        {
            if (TryGrantReadAccess(storeCertificate, out string storeKeyFilePath))
            {
                logger.LogDebug(StringTable.Lookup(998832169), runtimeAccountName, storeKeyFilePath);
                return true;
            }
        }

        logger.LogError(StringTable.Lookup(998832202), certificate.Thumbprint);
        return false;
    }

    /// <summary>
    /// On every false return keyFilePath is either null (no path found) or the path whose ACL could
    /// not be updated, which callers use only for logging.
    /// </summary>
    private bool TryGrantReadAccess(X509Certificate2 certificate, out string keyFilePath)
    {
        // Get the private key file path
        if (!TryGetPrivateKeyPath(certificate, out keyFilePath))
        {
            logger.LogError(StringTable.Lookup(998832375), certificate.Thumbprint);
            return false;
        }

        try
        {
            // Grant Read access to the runtime account
            FileInfo keyFile = new(keyFilePath);
            // The current ACL is read first so the new entry is added to the existing rules.
            // SetAccessControl then writes the whole modified descriptor back.
            FileSecurity fileSecurity = keyFile.GetAccessControl();
            NTAccount account = new(runtimeAccountName);

            fileSecurity.AddAccessRule(new FileSystemAccessRule(
                account,
                FileSystemRights.Read,
                AccessControlType.Allow));

            keyFile.SetAccessControl(fileSecurity);
            return true;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, StringTable.Lookup(998831918), keyFilePath);
            return false;
        }
    }

    /// <summary>
    /// Certificate store'da thumbprint'e göre ara
    /// </summary>
    private static X509Certificate2 FindInStore(string thumbprint)
    {
        if (string.IsNullOrWhiteSpace(thumbprint))
            return null;

        using X509Store store = new(StoreName.My, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);

        X509Certificate2Collection matches = store.Certificates.Find(
            X509FindType.FindByThumbprint, thumbprint, false);

        return matches.Cast<X509Certificate2>().FirstOrDefault(candidate => candidate.HasPrivateKey);
    }

    /// <summary>
    /// Sertifikanın private key dosyasını bul
    /// </summary>
    private bool TryGetPrivateKeyPath(X509Certificate2 certificate, out string keyFilePath)
    {
        keyFilePath = null;

        // Comparing with true covers both a null certificate and one without a private key.
        if (certificate?.HasPrivateKey != true)
        {
            logger.LogError(StringTable.Lookup(998831968));
            return false;
        }

        string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        string primaryKeyDirectory = Path.Combine(commonAppData, StringTable.Lookup(998832054));
        string secondaryKeyDirectory = Path.Combine(commonAppData, StringTable.Lookup(998832015));

        // 1. Önce standart RSACng/RSACryptoServiceProvider yolunu dene
        using (System.Security.Cryptography.RSA rsa = certificate.GetRSAPrivateKey())
        {
            // Try RSACng first
            if (rsa is System.Security.Cryptography.RSACng rsaCng)
            {
                // A null Key or unique name reaches TryFindKeyFile as null, which returns false
                // without touching the disk.
                string uniqueName = rsaCng.Key?.UniqueName;
                if (TryFindKeyFile(uniqueName, out keyFilePath,
                    new[] { primaryKeyDirectory, secondaryKeyDirectory }))
                {
                    return true;
                }
                logger.LogError(StringTable.Lookup(998832107), uniqueName, primaryKeyDirectory, secondaryKeyDirectory);
                return false;
            }

            // Try RSACryptoServiceProvider
            if (rsa is System.Security.Cryptography.RSACryptoServiceProvider rsaCsp)
            {
                string containerName = rsaCsp.CspKeyContainerInfo?.UniqueKeyContainerName;
                if (TryFindKeyFile(containerName, out keyFilePath,
                    new[] { primaryKeyDirectory }))
                {
                    return true;
                }
                logger.LogError(StringTable.Lookup(998831623), containerName, primaryKeyDirectory);
                return false;
            }

            logger.LogError(StringTable.Lookup(998831754), rsa?.GetType().FullName ?? StringTable.Lookup(998831815));
            return false;
        }
    }

    /// <summary>
    /// Key container dosyasını bul
    /// </summary>
    private static bool TryFindKeyFile(string keyName, out string keyFilePath, string[] directories)
    {
        keyFilePath = null;

        if (string.IsNullOrWhiteSpace(keyName))
            return false;

        foreach (string directory in directories)
        {
            string candidatePath = Path.Combine(directory, keyName);
            if (File.Exists(candidatePath))
            {
                keyFilePath = candidatePath;
                return true;
            }
        }

        return false;
    }
}
