namespace Frigg.Configuration;

/// <summary>
/// Static holder, so init must run before any getter. Until then the field is null and every getter
/// throws.
/// </summary>
public class Configuration
{
    private static IConfiguration configuration;

    private Configuration()
    {
    }

    public static void init(IConfiguration iConfiguration)
    {
        configuration = iConfiguration;
    }

    /// <summary>
    /// The setting holds the connection string as Base64 of its UTF-8 bytes. A missing value or
    /// malformed Base64 throws instead of returning.
    /// </summary>
    public static string getDataConnection()
    {
        string dataConnection = configuration.GetSection("Parameters").GetValue<string>("dataConnection");
        byte[] bytes = Convert.FromBase64String(dataConnection);
        string result = System.Text.Encoding.UTF8.GetString(bytes);
        return result;
    }

    public static int getIdLyon()
    {
        // GetValue<int> returns 0 when the key is absent.
        int result = configuration.GetSection("Parameters").GetValue<int>("idLyon");
        return result;
    }

    public static string getPathPhoto()
    {
        string result = configuration.GetSection("Parameters").GetValue<string>("pathPhoto");
        return result;
    }

    public static string getPathContrat()
    {
        string result = configuration.GetSection("Parameters").GetValue<string>("pathContrat");
        return result;
    }
}
