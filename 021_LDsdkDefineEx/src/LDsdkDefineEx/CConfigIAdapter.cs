namespace LDsdkDefineEx;

/// <summary>
/// The site configuration (an ini file: [trade], [hq], [futuhq] … with IP and port). Load reads
/// it; Init makes it the one that new connections take their servers from; Release closes the
/// connections opened on it; UnInit withdraws it again.
/// </summary>
public class CConfigIAdapter
{
    private LDsdk.SiteConfig config;

    /// <summary>
    /// Reads the file (a relative name is taken from the application base directory).
    /// 0 when read, -1 when it is missing.
    /// </summary>
    public int Load(string configName)
    {
        config = string.IsNullOrEmpty(configName) ? null : LDsdk.SiteConfig.Load(configName);
        return config == null ? -1 : 0;
    }

    public int Init()
    {
        if (config == null)
        {
            return -1;
        }
        LDsdk.SiteConfig.Current = config;
        return 0;
    }

    public void Release()
    {
        config?.CloseConnections();
    }

    public void UnInit()
    {
        if (config != null && LDsdk.SiteConfig.Current == config)
        {
            LDsdk.SiteConfig.Current = null;
        }
    }

    public string GetString(string section, string key, string defaultValue)
    {
        return config == null ? defaultValue : config.GetString(section, key, defaultValue);
    }

    public int GetInt(string section, string key, int defaultValue)
    {
        return config == null ? defaultValue : config.GetInt(section, key, defaultValue);
    }
}
