/// <summary>
/// The base of the certificate helpers of the service (CertificateKeyGrantor grants the runtime
/// account read access to a certificate's private key).
/// </summary>
public abstract class CertificateValidator
{
}
