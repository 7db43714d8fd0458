/*
 * Collects the string names used to read and write named properties on native library objects. The
 * constants are grouped by the kind of object they apply to: API settings, credentials, crypto
 * keys, data buffers and licenses.
 */
using System.Diagnostics.Contracts;

namespace DeviceUpdater.License
{
  public class PropertyKey
  {
    /// <summary>
    /// API settings; API_COMPATIBILITY_LEVEL holds the same text as LICENSE_COMPATIBILITY_LEVEL, so
    /// the two keys cannot be told apart by their string value.
    /// </summary>
    public const string API_ACCESS = "Access";
    public const string API_COMPATIBILITY_LEVEL = "CompatibilityLevel";
    public const string API_DEBUG_PATH = "DebugPath";
    public const string API_LIBRARY_VERSION = "LibraryVersion";
    public const string API_LOG_HANDLER = "LogHandler";
    public const string API_MAX_LOG_LEVEL = "MaxLogLevel";

    public const string CREDENTIAL_FEATURE = "Feature";
    /// <summary>
    /// The constant name differs from its stored text, "LimitationKeysCount".
    /// </summary>
    public const string CREDENTIAL_KEYS_COUNT = "LimitationKeysCount";

    public const string CRYPTO_DECRYPTION_KEY = "DecryptionKeyType";
    public const string CRYPTO_ENCRYPTION_KEY = "EncryptionKeyType";
    public const string CRYPTO_PRIVATE_KEY = "PrivateKey";
    public const string CRYPTO_PUBLIC_KEY = "PublicKey";
    public const string CRYPTO_SIGN_KEY = "SignKeyType";
    public const string CRYPTO_VERIFY_KEY = "VerifyKeyType";

    /// <summary>
    /// Data reads and writes its contents through these two keys, one for raw bytes and one for
    /// text.
    /// </summary>
    public const string DATA_BUFFER = "DataBuffer";
    public const string DATA_STRING = "DataString";

    /// <summary>
    /// Each key is used by the License property of the same name to read or write that value on the
    /// native object.
    /// </summary>
    public const string LICENSE_ARTICLE_NAME = "ArticleName";
    public const string LICENSE_ARTICLE_NUMBER = "ArticleNumber";
    public const string LICENSE_COMMENTS = "Comments";
    public const string LICENSE_COMPATIBILITY_LEVEL = "CompatibilityLevel";
    public const string LICENSE_CREATION_DATE = "CreationDate";
    public const string LICENSE_CREDENTIALS_COUNT = "CredentialsCount";
    public const string LICENSE_DESCRIPTION = "Description";
    public const string LICENSE_DEVICE_SERIAL_NUMBERS_COUNT = "DeviceSerialNumbersCount";
    public const string LICENSE_GUID = "Guid";
    public const string LICENSE_ORDER_NUMBER = "OrderNumber";
  }
}
