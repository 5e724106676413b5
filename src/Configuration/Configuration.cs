/*
 * Static holder for the application's IConfiguration. init must run before any getter, because
 * each getter reads the static field. All values are read from the Parameters section.
 */
namespace Frigg.Configuration;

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

    public static string getDataConnection()
    {
        string dataConnection = configuration.GetSection("Parameters").GetValue<string>("dataConnection");
        // The connection string is stored Base64-encoded UTF-8 and is decoded on every call;
        // invalid Base64 throws FormatException.
        byte[] bytes = Convert.FromBase64String(dataConnection);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    public static int getIdLyon()
    {
        return configuration.GetSection("Parameters").GetValue<int>("idLyon");
    }

    public static string getPathPhoto()
    {
        return configuration.GetSection("Parameters").GetValue<string>("pathPhoto");
    }

    public static string getPathContrat()
    {
        return configuration.GetSection("Parameters").GetValue<string>("pathContrat");
    }
}
